/*
 * Typed wrapper over Hashtable that maps Keys values to KeyHandler entries.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace galroBex.eDX
{
    /// <summary>
    /// Summary description for KeyMap.
    /// </summary>
    public class KeyMap : Hashtable 
    {
        public KeyHandler this[Keys key]
        {
            get
            {
                // Hashtable returns null for a missing key, so lookups need no prior ContainsKey
                // check.
                return (KeyHandler)base[key];
            }
            set
            {
                base[key] = value;
            }
        }
		public void Add(Keys key, KeyHandler val) {
			// Hashtable.Add throws ArgumentException if the key is already present; the indexer
			// setter overwrites instead.
			base.Add(key, val);
		}
		public bool Contains(Keys val) {
			// On a Hashtable, Contains checks keys, exactly like ContainsKey.
			return base.Contains(val);
		}
		public bool ContainsKey(Keys val) {
			return base.ContainsKey(val);
		}
		public bool ContainsValue(KeyHandler val) {
			return base.ContainsValue(val);
		}
    }
}
