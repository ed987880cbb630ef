using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;



#region Parse Engine Classes
namespace galroBex.eDX {
	/// <summary>
	/// The XML namespace must match the one used in the language files, or deserialization fails.
	/// </summary>
	[XmlRoot (Namespace="http://www.settings.example",IsNullable=false)]
	public class Librarian {
        public LanguageDescriptionCollection Languages;

		public Librarian() {
			Languages = new LanguageDescriptionCollection();
		}

		#region File I/O
		/// <summary>
		/// Deserialize the instance settings from an existing XML file.
		/// </summary>
		/// <param name="Filename">string containing path to XML file</param>
		/// <returns>instance of Settings</returns>
		public static Librarian Deserialize(string Filename)
		{
			// Only this overload runs ParsingSetup. Callers of the stream overload must call it
			// themselves. The file is closed even when the XML is rejected.
			Stream fs = null;
			try { 
			fs = new FileStream(Filename, FileMode.Open, FileAccess.Read);
			Librarian Settings = Deserialize(fs);
			Settings.ParsingSetup();
				return Settings;
			} finally {
				if (fs != null) {
					fs.Close();
				}
			}
		}

		/// <summary>
		/// Deserialize the instance settings from the stream.
		/// </summary>
		/// <param name="stm">Stream to deserialize from</param>
		/// <returns>instance of Settings</returns>
		public static Librarian Deserialize(Stream stm)
		{
			XmlSerializer xs = new XmlSerializer(typeof(Librarian));
			TextReader reader = new StreamReader(stm);
			Librarian s = (Librarian) xs.Deserialize(reader);
			
			return s;
		}

		/// <summary>
		/// Serialize to an XML file.
		/// </summary>
		/// <param name="Filename">Path to file</param>
		public void Serialize(string Filename)
		{
			Stream fs = null;
			try { 
				// FileMode.Create truncates an existing file.
				fs = new FileStream(Filename, FileMode.Create, FileAccess.ReadWrite);
				Serialize(fs);
			} finally {
				if (fs != null) {
					fs.Close();
				}
			}
		}

		/// <summary>
		/// Serialize to a stream.
		/// </summary>
		/// <param name="stm">Destination stream</param>
		public void Serialize(Stream stm)
		{
			XmlSerializer xs = new XmlSerializer(typeof(Librarian));
			TextWriter writer = new StreamWriter(stm);
			xs.Serialize(writer, this);
		}
		#endregion


		public event EventHandler CurrentLanguageChanged;
		protected virtual void OnCurrentLanguageChanged(EventArgs e) {
			if (CurrentLanguageChanged != null) {
				CurrentLanguageChanged(this, e);
			}
		}

		/// <summary>
		/// Not persisted. Null clears the selection, and any other value must already be in
		/// Languages. The event fires on every set, even when the value is unchanged.
		/// </summary>
		[XmlIgnore]
		public LanguageDescription CurrentLanguage {
			get { return Language;}
			set {
				if (value != null && !Languages.Contains(value)) {
					throw new ArgumentException();	
				}
				Language = value;
				OnCurrentLanguageChanged(new EventArgs());
			}
		}

		/// <param name="Filename">
		/// Full path of the file including at least the extension.
		/// </param>
		/// <returns>
		/// A LanguageDescrption if the file matches one of the registered extensions.
		/// Else null, which indicates that this file will not have any parsing performed.
		/// </returns>
		/// <remarks>
		/// Only primary and secondary extensions are evaluated. SuportsSelectFilter is ignored.
		/// 
		/// </remarks>
		public LanguageDescription Detect(string Filename) {
			// Only a null or empty name throws. A name without an extension yields "", which
			// matches only an empty extension entry.
			if (Filename == null || Filename.Length == 0) {
				throw new System.ArgumentException("Invalid file name");
			}

			// For example, "Main.CS" gives ".cs", and removing the dot gives "cs". Comparison is
			// lower-case on both sides.
			string Name = Path.GetExtension(Filename).ToLower();
			if (Name.Length != 0) {
				Name = Name.Remove(0,1);
			}
			// Primary extensions of all languages are checked before any secondary ones. A later
			// language's primary match therefore wins over an earlier language's secondary match.
			foreach (LanguageDescription l in Languages) {
				foreach(string s in l.PrimaryFileExtensions) {
					if (Name == s.ToLower() ) {
						return l;
					}
				}
			}

			foreach (LanguageDescription l in Languages) {
				foreach(string s in l.SecondaryFileExtensions) {
					if (Name == s.ToLower() ) {
						return l;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// This method is used to generate a filter for an open file dialog.
		/// </summary>
		/// <param name="Files">A string that is used to describe the type of Files that this filter will match. i.e Programming Files.</param>
		public string GetFileDialogFilter(string Files) {
			// Builds "description|patterns" pairs for a file dialog. For a language "C#" with
			// primary "cs" and Files "Source Files" the result is "C# Source Files
			// (*.cs)|*.cs|Text files (*.txt)|*.txt|All files (*.*)|*.*". Within each pair, primary
			// patterns come before secondary ones.
			StringBuilder b = new StringBuilder();
			bool first = true;
			
			foreach (LanguageDescription l in Languages) {
				if (first) {
					first = false;
				} else {
					b.Append("|");
				}
				b.Append(l.Name);
				b.Append(' ');
				b.Append(Files);
				b.Append(' ');
				b.Append("(");
				bool f = true;
				foreach (string s in l.PrimaryFileExtensions) {
					if (f) {
						f = false;
					} else {
						b.Append(';');
					}
					b.Append("*.");
					b.Append(s.ToLower());
				}
				foreach (string s in l.SecondaryFileExtensions) {
					if (f) {
						f = false;
					} else {
						b.Append(';');
					}
					b.Append("*.");
					b.Append(s.ToLower());
				}
				b.Append(")");
				b.Append("|");
				f = true;
				foreach (string t in l.PrimaryFileExtensions) {
					if (f) {
						f = false;
					} else {
						b.Append(';');
					}
					b.Append("*.");
					b.Append(t.ToLower());
				}
				foreach (string t in l.SecondaryFileExtensions) {
					if (f) {
						f = false;
					} else {
						b.Append(';');
					}
					b.Append("*.");
					b.Append(t.ToLower());
				}
			}
			// The separator is added only when languages contributed entries, so an empty
			// collection yields just the two fixed pairs.
			if (b.Length != 0) {
				b.Append('|');
			}

			b.Append("Text files (*.txt)|*.txt|All files (*.*)|*.*");

			return b.ToString();
		}
		
		protected LanguageDescription Language = null;

		/// <summary>
		/// Setup Language objects for parsing
		/// </summary>
		/// <remarks>
		/// This is outsourced from the Deserialize expressly for the parsing
		/// speed. It is possible that some languages will exhaust parsing
		/// resources. This will cause panics. 
		/// </remarks>
		public void ParsingSetup() {
			foreach (LanguageDescription l in this.Languages) {
				l.ParsingSetup();
			}
		}
	}
	/// <summary>
	/// Typed list of languages. The Component exists only to provide Site and Dispose.
	/// </summary>
	public class LanguageDescriptionCollection : System.Collections.CollectionBase
	{
        private Component compImpl = new Component();
		public virtual void Dispose()
		{
			this.compImpl.Dispose();
		}

		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false) ]
		public System.ComponentModel.ISite Site
		{
            get
            {
                return this.compImpl.Site;
            }
            set
            {
                this.compImpl.Site = value;
            }
		}
		
		public LanguageDescription this[int index]
        {
            get
            {
                return ((LanguageDescription)(List[index]));
            }
            set
            {
                List[index] = value;
            }
        }
        public LanguageDescription this[uint index]
        {
            get
            {
                return ((LanguageDescription)(List[(int)index]));
            }
            set
            {
                List[(int) index] = value;
            }
        }
		public int Add(LanguageDescription value)
        {
            return List.Add(value);
        }
        public void Insert(int index, LanguageDescription value)
        {
            List.Insert(index, value);
        }
        public int IndexOf(LanguageDescription value)
        {
            return List.IndexOf(value);
        }
        public bool Contains(LanguageDescription value)
        {
            return List.Contains(value);
        }
        public void Remove(LanguageDescription value)
        {
            List.Remove(value);
        }
        public void CopyTo(LanguageDescription[] array, int index)
        {
            ((System.Collections.ICollection)(List)).CopyTo(array, index);
        }
	}
}
#endregion
