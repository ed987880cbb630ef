/*
 * Stand-in for Microsoft SQL Server, which cannot run here: a small TDS 7.4 server on a loopback
 * port for Toolkit (galroBex.SYRERIA.Core) through System.Data.SqlClient. It answers PRELOGIN
 * (encryption not supported), LOGIN7, SQL batches and RPC sp_executesql, and keeps its tables and
 * procedures in memory. It executes CREATE TABLE, SELECT TOP 1 * FROM [table] (column metadata
 * with browse-mode key information, no rows), SET options, Toolkit.InstallStoredProcedure's drop
 * batch, CREATE PROCEDURE and SELECT name FROM sysobjects WHERE name = @Name AND type = 'P'.
 * Anything else, and an unknown object, is answered with a SQL Server error.
 *
 *   mono sqlserver.exe PORT [SCRIPT.sql]     (the script runs at start; GO separates batches)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace galroBex.Stubs.SqlServer
{
	public class SqlServerStandIn
	{
		class Column
		{
			public string Name, Type;
			public int Size, Precision = 18, Scale;
			public bool Identity, Nullable = true, Key;
		}

		class SqlError : Exception
		{
			public int Number, Class;
			public SqlError(int Number, int Class, string Message) : base(Message) { this.Number = Number; this.Class = Class; }
		}

		readonly Dictionary<string, List<Column>> Tables = new Dictionary<string, List<Column>>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string> Procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly TcpListener Listener;

		public SqlServerStandIn(int Port)
		{
			Listener = new TcpListener(IPAddress.Loopback, Port);
		}

		public int Port
		{
			get { return ((IPEndPoint)Listener.LocalEndpoint).Port; }
		}

		public static void Main(string[] args)
		{
			SqlServerStandIn s = new SqlServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 1433);
			if (args.Length > 1)
				foreach (string batch in Regex.Split(File.ReadAllText(args[1]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					s.Execute(batch, null, new MemoryStream());
			s.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + s.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			Listener.Start();
			Thread t = new Thread(delegate()
			{
				while (true)
				{
					TcpClient c = Listener.AcceptTcpClient();
					Thread session = new Thread(delegate() { Serve(c); });
					session.IsBackground = true;
					session.Start();
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		#region Packets
		static byte[] ReadMessage(Stream s, out int Type)
		{
			MemoryStream m = new MemoryStream();
			byte[] h = new byte[8];
			Type = -1;
			while (true)
			{
				if (!ReadAll(s, h, 8))
					return null;
				Type = h[0];
				byte[] body = new byte[((h[2] << 8) | h[3]) - 8];
				if (!ReadAll(s, body, body.Length))
					return null;
				m.Write(body, 0, body.Length);
				if ((h[1] & 1) != 0)
					return m.ToArray();
			}
		}

		static bool ReadAll(Stream s, byte[] b, int n)
		{
			for (int got = 0, r; got < n; got += r)
				if ((r = s.Read(b, got, n - got)) <= 0)
					return false;
			return true;
		}

		static void WriteMessage(Stream s, int Type, byte[] Data)
		{
			const int Size = 4096 - 8;
			int id = 1;
			for (int off = 0; off < Data.Length || off == 0; off += Size)
			{
				int n = Math.Min(Size, Data.Length - off);
				bool last = off + n >= Data.Length;
				s.Write(new byte[] { (byte)Type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 }, 0, 8);
				s.Write(Data, off, n);
				if (last)
					break;
			}
			s.Flush();
		}

		static void US(BinaryWriter w, string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
		static void B(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		static void Token(BinaryWriter w, byte Type, Action<BinaryWriter> Body)
		{
			MemoryStream m = new MemoryStream();
			Body(new BinaryWriter(m));
			w.Write(Type);
			w.Write((ushort)m.Length);
			w.Write(m.ToArray());
		}

		static void Done(BinaryWriter w, byte Token_, ushort Status, ushort Cmd, long Rows)
		{
			w.Write(Token_);
			w.Write(Status);
			w.Write(Cmd);
			w.Write(Rows);
		}
		#endregion

		void Serve(TcpClient c)
		{
			using (c)
			{
				Stream s = c.GetStream();
				string Database = "master";
				try
				{
					while (true)
					{
						int Type;
						byte[] m = ReadMessage(s, out Type);
						if (m == null)
							return;
						MemoryStream o = new MemoryStream();
						BinaryWriter w = new BinaryWriter(o, Encoding.Unicode);
						switch (Type)
						{
							case 0x12: // PRELOGIN: version, encryption not supported, instance, thread, MARS off
								w.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
									11, 0, 0x0C, 0x38, 0, 0, 2, 0, 0 });
								break;
							case 0x10: // LOGIN7
								// The user name and password in LOGIN7 are never read, so every
								// login succeeds. Any database named there is accepted and sent
								// back, whereas SQL Server checks the credentials and refuses a
								// database that does not exist.
								int off = BitConverter.ToUInt16(m, 68), len = BitConverter.ToUInt16(m, 70);
								if (len != 0)
									Database = Encoding.Unicode.GetString(m, off, len * 2);
								Token(w, 0xE3, delegate(BinaryWriter t) { t.Write((byte)1); B(t, Database); B(t, "master"); });
								Token(w, 0xE3, delegate(BinaryWriter t) { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
								Token(w, 0xE3, delegate(BinaryWriter t) { t.Write((byte)4); B(t, "4096"); B(t, "4096"); });
								Token(w, 0xAD, delegate(BinaryWriter t)
								{
									t.Write((byte)1);
									t.Write(new byte[] { 0x74, 0, 0, 4 });
									B(t, "Microsoft SQL Server");
									t.Write(new byte[] { 11, 0, 0x0C, 0x38 });
								});
								Done(w, 0xFD, 0, 0, 0);
								break;
							case 0x01: // SQL batch, after ALL_HEADERS
								Respond(w, Encoding.Unicode.GetString(m, BitConverter.ToInt32(m, 0), m.Length - BitConverter.ToInt32(m, 0)), null, false);
								break;
							case 0x03: // RPC
								Rpc(w, m);
								break;
							default:
								// Any other message type, an attention among them, gets a plain
								// DONE with status 0, whereas SQL Server answers an attention with
								// the DONE_ATTN bit set.
								Done(w, 0xFD, 0, 0, 0);
								break;
						}
						WriteMessage(s, 4, o.ToArray());
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// sp_executesql: the statement, its parameter declarations, then the parameter values.
		/// </summary>
		void Rpc(BinaryWriter w, byte[] m)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(m), Encoding.Unicode);
			r.BaseStream.Position = r.ReadInt32();
			ushort NameLength = r.ReadUInt16();
			// Only a call by procedure ID 10, sp_executesql, is run. A call by name or by any
			// other ID gets error 2812, which SQL Server gives only for a procedure that does not
			// exist.
			if (NameLength != 0xFFFF || r.ReadUInt16() != 10)
			{
				Error(w, new SqlError(2812, 16, "Could not find stored procedure."));
				Done(w, 0xFE, 2, 0, 0);
				return;
			}
			r.ReadUInt16();
			string Statement = null;
			Dictionary<string, object> Args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; r.BaseStream.Position < m.Length; i++)
			{
				string Name = new string(r.ReadChars(r.ReadByte()));
				r.ReadByte();
				object Value = ReadValue(r);
				if (i == 0)
					Statement = (string)Value;
				else if (i > 1)
					Args[Name] = Value;
			}
			Respond(w, Statement, Args, true);
		}

		static object ReadValue(BinaryReader r)
		{
			byte Type = r.ReadByte();
			switch (Type)
			{
				case 0xE7: case 0xEF: case 0xA7: case 0xAF: // (n)(var)char
				{
					ushort Max = r.ReadUInt16();
					r.ReadBytes(5);
					bool Unicode = Type == 0xE7 || Type == 0xEF;
					byte[] data;
					if (Max == 0xFFFF)
					{
						ulong Total = r.ReadUInt64();
						if (Total == ulong.MaxValue)
							return null;
						MemoryStream b = new MemoryStream();
						for (int n; (n = r.ReadInt32()) != 0; )
							b.Write(r.ReadBytes(n), 0, n);
						data = b.ToArray();
					}
					else
					{
						ushort n = r.ReadUInt16();
						if (n == 0xFFFF)
							return null;
						data = r.ReadBytes(n);
					}
					return Unicode ? Encoding.Unicode.GetString(data) : Encoding.Default.GetString(data);
				}
				case 0x26: // intN
				{
					r.ReadByte();
					byte n = r.ReadByte();
					byte[] b = r.ReadBytes(n);
					return n == 0 ? null : (object)(n == 8 ? BitConverter.ToInt64(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : n == 2 ? BitConverter.ToInt16(b, 0) : b[0]);
				}
				default:
					throw new SqlError(8016, 16, "The stand-in does not read parameters of TDS type 0x" + Type.ToString("X2") + ".");
			}
		}

		static void Error(BinaryWriter w, SqlError e)
		{
			Token(w, 0xAA, delegate(BinaryWriter t)
			{
				t.Write(e.Number);
				t.Write((byte)1);
				t.Write((byte)e.Class);
				US(t, e.Message);
				// The server name is always "standin" and the line number always 1, whereas SQL
				// Server reports its own name and the line of the failing statement.
				B(t, "standin");
				B(t, "");
				t.Write(1);
			});
		}

		/// <summary>
		/// Runs a batch and writes its tokens; in an RPC, statements end in DONEINPROC and the call
		/// in RETURNSTATUS and DONEPROC.
		/// </summary>
		void Respond(BinaryWriter w, string Batch, Dictionary<string, object> Args, bool InProc)
		{
			try
			{
				lock (this)
					Execute(Batch, Args, w.BaseStream);
				if (InProc)
				{
					w.Write((byte)0x79);
					w.Write(0);
				}
				Done(w, InProc ? (byte)0xFE : (byte)0xFD, 0, 0, 0);
			}
			catch (SqlError e)
			{
				Error(w, e);
				Done(w, InProc ? (byte)0xFE : (byte)0xFD, 2, 0, 0);
			}
		}

		#region SQL
		/// <summary>
		/// The object name without its schema and brackets: dbo.[A]]B] gives A]B.
		/// </summary>
		static string Unquote(string Name)
		{
			Name = Name.Trim();
			int Dot = -1;
			bool InBracket = false;
			for (int i = 0; i < Name.Length; i++)
			{
				if (Name[i] == '[' && !InBracket) InBracket = true;
				else if (Name[i] == ']' && InBracket && (i + 1 == Name.Length || Name[i + 1] != ']')) InBracket = false;
				else if (Name[i] == ']' && InBracket) i++;
				else if (Name[i] == '.' && !InBracket) Dot = i;
			}
			// Everything up to the last dot is dropped, so the same name under different schemas
			// or databases is one object here, whereas SQL Server keeps objects of different
			// schemas apart.
			Name = Name.Substring(Dot + 1);
			return Name.StartsWith("[") ? Name.Substring(1, Name.Length - 2).Replace("]]", "]") : Name;
		}

		/// <summary>
		/// Executes the statements of Batch, writing each one's result tokens to Output.
		/// </summary>
		void Execute(string Batch, Dictionary<string, object> Args, Stream Output)
		{
			BinaryWriter w = new BinaryWriter(Output, Encoding.Unicode);
			string Rest = Batch;
			while (true)
			{
				Rest = Regex.Replace(Rest, @"^(\s|;|--[^\n]*|/\*(.|\n)*?\*/)+", "");
				if (Rest.Length == 0)
					return;
				Match m;
				if ((m = Regex.Match(Rest, @"^CREATE\s+PROC(EDURE)?\s+((\[[^\]]*(\]\][^\]]*)*\]|[\w.@#$]+)+)", RegexOptions.IgnoreCase)).Success)
				{
					string Name = Unquote(m.Groups[2].Value);
					if (Procedures.ContainsKey(Name) || Tables.ContainsKey(Name))
						throw new SqlError(2714, 16, "There is already an object named '" + Name + "' in the database.");
					// The whole batch is stored without its body being checked, and it is accepted
					// even after earlier statements in the batch. SQL Server compiles the body and
					// requires CREATE PROCEDURE to be the first statement of its batch.
					Procedures[Name] = Batch;
					Done(w, 0xFD, 1, 0xC6, 0);
					return;
				}
				if ((m = Regex.Match(Rest, @"^IF\s+EXISTS\s*\(\s*SELECT\s+name\s+FROM\s+sysobjects\s+WHERE\s+name\s*=\s*(@\w+)\s+AND\s+type\s*=\s*'P'\s*\)\s*BEGIN\b.*\bDROP\s+PROCEDURE\b.*\bEND\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
				{
					Procedures.Remove(Argument(Args, m.Groups[1].Value));
					return;
				}
				int End = Rest.IndexOf(';');
				string Statement = End == -1 ? Rest : Rest.Substring(0, End);
				Rest = End == -1 ? "" : Rest.Substring(End + 1);
				Statement = Statement.Trim();

				// SET statements are accepted but change nothing for later statements, unlike on
				// SQL Server.
				if (Regex.IsMatch(Statement, @"^SET\s+\w+", RegexOptions.IgnoreCase))
					continue;
				if ((m = Regex.Match(Statement, @"^CREATE\s+TABLE\s+((\[[^\]]*\]|[\w.]+)+)\s*\((.*)\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
					CreateTable(Unquote(m.Groups[1].Value), m.Groups[3].Value);
				else if ((m = Regex.Match(Statement, @"^SELECT\s+TOP\s+\(?1\)?\s+\*\s+FROM\s+((\[[^\]]*(\]\][^\]]*)*\]|[\w.]+)+)$", RegexOptions.IgnoreCase)).Success)
					SelectTop1(w, Unquote(m.Groups[1].Value));
				else if ((m = Regex.Match(Statement, @"^SELECT\s+name\s+FROM\s+sysobjects\s+WHERE\s+name\s*=\s*(@\w+)\s+AND\s+type\s*=\s*'P'$", RegexOptions.IgnoreCase)).Success)
					SelectProcedure(w, Argument(Args, m.Groups[1].Value));
				else
					throw new SqlError(102, 15, "Incorrect syntax near '" + Statement.Split(' ')[0] + "'.");
			}
		}

		static string Argument(Dictionary<string, object> Args, string Name)
		{
			object v;
			if (Args == null || !Args.TryGetValue(Name, out v))
				throw new SqlError(137, 15, "Must declare the scalar variable \"" + Name + "\".");
			return v as string;
		}

		static List<string> SplitTopLevel(string s)
		{
			List<string> Parts = new List<string>();
			int Depth = 0, Start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '(') Depth++;
				else if (s[i] == ')') Depth--;
				else if (s[i] == ',' && Depth == 0)
				{
					Parts.Add(s.Substring(Start, i - Start).Trim());
					Start = i + 1;
				}
			}
			Parts.Add(s.Substring(Start).Trim());
			return Parts;
		}

		void CreateTable(string Name, string Definition)
		{
			if (Tables.ContainsKey(Name) || Procedures.ContainsKey(Name))
				throw new SqlError(2714, 16, "There is already an object named '" + Name + "' in the database.");
			List<Column> Columns = new List<Column>();
			List<string> Keys = new List<string>();
			foreach (string Part in SplitTopLevel(Definition))
			{
				Match m = Regex.Match(Part, @"^(CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY(\s+(NON)?CLUSTERED)?\s*\((.*)\)$", RegexOptions.IgnoreCase);
				if (m.Success)
				{
					foreach (string k in m.Groups[4].Value.Split(','))
						Keys.Add(Unquote(Regex.Replace(k, @"\s+(ASC|DESC)\s*$", "", RegexOptions.IgnoreCase)));
					continue;
				}
				m = Regex.Match(Part, @"^(\[[^\]]+\]|\w+)\s+(\w+)\s*(\(\s*(\d+|max)\s*(,\s*(\d+)\s*)?\))?(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				if (!m.Success)
					throw new SqlError(102, 15, "Incorrect syntax near '" + Part + "'.");
				Column c = new Column();
				c.Name = Unquote(m.Groups[1].Value);
				c.Type = m.Groups[2].Value.ToLowerInvariant();
				if (c.Type == "rowversion")
					c.Type = "timestamp";
				if (m.Groups[4].Value.ToLowerInvariant() == "max")
					c.Type += "(max)";
				else if (m.Groups[4].Success)
				{
					c.Size = c.Precision = int.Parse(m.Groups[4].Value);
					c.Scale = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0;
				}
				else if (c.Type == "char" || c.Type == "varchar" || c.Type == "nchar" || c.Type == "nvarchar" || c.Type == "varbinary")
					c.Size = 1;
				if (TypeInfo(c) == null)
					throw new SqlError(2715, 16, "Column, parameter, or variable #" + (Columns.Count + 1) + ": Cannot find data type " + c.Type + ".");
				string Options = m.Groups[7].Value.ToUpperInvariant();
				c.Identity = Regex.IsMatch(Options, @"\bIDENTITY\b");
				c.Key = Regex.IsMatch(Options, @"\bPRIMARY\s+KEY\b");
				c.Nullable = !(c.Identity || c.Key || c.Type == "timestamp" || Regex.IsMatch(Options, @"\bNOT\s+NULL\b"));
				Columns.Add(c);
			}
			foreach (string k in Keys)
			{
				Column c = Columns.Find(delegate(Column x) { return String.Equals(x.Name, k, StringComparison.OrdinalIgnoreCase); });
				if (c == null)
					throw new SqlError(1911, 16, "Column name '" + k + "' does not exist in the target table or view.");
				c.Key = true;
				c.Nullable = false;
			}
			Tables[Name] = Columns;
		}

		/// <summary>
		/// The TDS TYPE_INFO of a column and its user type; null for a type the stand-in lacks.
		/// </summary>
		static byte[] TypeInfo(Column c)
		{
			ushort n = (ushort)c.Size;
			switch (c.Type)
			{
				case "int": return new byte[] { 0x26, 4 };
				case "bigint": return new byte[] { 0x26, 8 };
				case "smallint": return new byte[] { 0x26, 2 };
				case "tinyint": return new byte[] { 0x26, 1 };
				case "bit": return new byte[] { 0x68, 1 };
				case "decimal": case "numeric": return new byte[] { 0x6A, 17, (byte)c.Precision, (byte)c.Scale };
				case "float": return new byte[] { 0x6D, 8 };
				case "real": return new byte[] { 0x6D, 4 };
				case "money": return new byte[] { 0x6E, 8 };
				case "smallmoney": return new byte[] { 0x6E, 4 };
				case "datetime": return new byte[] { 0x6F, 8 };
				case "smalldatetime": return new byte[] { 0x6F, 4 };
				case "uniqueidentifier": return new byte[] { 0x24, 16 };
				case "timestamp": return new byte[] { 0xAD, 8, 0 };
				case "varbinary": return new byte[] { 0xA5, (byte)n, (byte)(n >> 8) };
				case "char": return Concat(new byte[] { 0xAF, (byte)n, (byte)(n >> 8) }, Collation);
				case "varchar": return Concat(new byte[] { 0xA7, (byte)n, (byte)(n >> 8) }, Collation);
				case "nchar": return Concat(new byte[] { 0xEF, (byte)(2 * n), (byte)(2 * n >> 8) }, Collation);
				case "nvarchar": return Concat(new byte[] { 0xE7, (byte)(2 * n), (byte)(2 * n >> 8) }, Collation);
				// (max): the length 0xFFFF marks the max-length types
				case "varbinary(max)": return new byte[] { 0xA5, 0xFF, 0xFF };
				case "varchar(max)": return Concat(new byte[] { 0xA7, 0xFF, 0xFF }, Collation);
				case "nvarchar(max)": return Concat(new byte[] { 0xE7, 0xFF, 0xFF }, Collation);
				default: return null;
			}
		}

		static byte[] Concat(byte[] a, byte[] b)
		{
			byte[] r = new byte[a.Length + b.Length];
			a.CopyTo(r, 0);
			b.CopyTo(r, a.Length);
			return r;
		}

		/// <summary>
		/// COLMETADATA, then the browse-mode table name and column key information, and no rows.
		/// </summary>
		void SelectTop1(BinaryWriter w, string Name)
		{
			List<Column> Columns;
			if (!Tables.TryGetValue(Name, out Columns))
				throw new SqlError(208, 16, "Invalid object name '" + Name + "'.");
			w.Write((byte)0x81);
			w.Write((ushort)Columns.Count);
			foreach (Column c in Columns)
			{
				w.Write(c.Type == "timestamp" ? 0x50 : 0);
				w.Write((ushort)((c.Nullable ? 1 : 0) | (c.Identity ? 0x10 : 0) | (c.Type == "timestamp" || c.Identity ? 0 : 0x04)));
				w.Write(TypeInfo(c));
				B(w, c.Name);
			}
			Token(w, 0xA4, delegate(BinaryWriter t) { t.Write((byte)1); US(t, Name); });
			Token(w, 0xA5, delegate(BinaryWriter t)
			{
				for (int i = 0; i < Columns.Count; i++)
				{
					t.Write((byte)(i + 1));
					t.Write((byte)1);
					t.Write((byte)(Columns[i].Key ? 0x08 : 0));
				}
			});
			Done(w, 0xFD, 0x11, 0xC1, 0);
		}

		void SelectProcedure(BinaryWriter w, string Name)
		{
			w.Write((byte)0x81);
			w.Write((ushort)1);
			w.Write(0);
			w.Write((ushort)0);
			w.Write(Concat(new byte[] { 0xE7, 0, 1 }, Collation));
			B(w, "name");
			int Count = 0;
			foreach (string p in Procedures.Keys)
				if (Name != null && String.Equals(p, Name, StringComparison.OrdinalIgnoreCase))
				{
					w.Write((byte)0xD1);
					w.Write((ushort)(p.Length * 2));
					w.Write(Encoding.Unicode.GetBytes(p));
					Count++;
				}
			Done(w, 0xFD, 0x11, 0xC1, Count);
		}
		#endregion
	}
}
