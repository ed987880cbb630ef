using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace galroBex.eDX
{
	/// <summary>
	/// Typed list of Line objects; a Component is held only to supply a designer Site.
	/// </summary>
	public class LineCollection : CollectionBase
	{
		private Component compImpl = new Component();

		/// <summary>
		/// Cleans up - Useful for the destructor of descendents of this class
		/// </summary>
		public virtual void Dispose()
		{
			this.compImpl.Dispose();
		}

		/// <summary>
		/// Useful for providing implicit access to the form on which this
		/// control rests programmatically when accessing property pages of controls.
		/// </summary>
		[
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		Browsable( false )
		]
		public ISite Site
		{
			get { return (this.compImpl.Site); }
			set { this.compImpl.Site = value; }
		}

		public Line this[int index]
		{
			get {return (Line)base.List[index];}
			set {base.List[index] = value;}
		}

		/// <summary>
		/// Indexes past int.MaxValue wrap negative in the cast and then fail as out of range.
		/// </summary>
		public Line this[uint index]
		{
			get { return (Line)base.List[(int)index]; }
			set { base.List[(int)index] = value; }
		}

		public int Add(Line val)
		{
			return base.List.Add(val);
		}

		public void Insert(int index, Line val)
		{
			base.List.Insert(index, val);
		}

		public int IndexOf(Line val)
		{
			return base.List.IndexOf(val);
		}

		public bool Contains(Line val)
		{
			return base.List.Contains(val);
		}

		public void Remove(Line val)
		{
			base.List.Remove(val);
		}

		public void CopyTo(Line[] array, int index)
		{
			base.List.CopyTo(array, index);
		}

		public void Insert(int index, LineCollection val)
		{
			// The index advances after each insert so the lines keep their order in this list,
			// e.g. inserting A,B at 3 puts A at 3 and B at 4.
			foreach (Line l in val)
				this.Insert(index++, l);
		}
	}
}
