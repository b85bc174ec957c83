/*
 * Writes a test recording as an indented UTF-8 XML document with an ADH root, one enabled
 * sequence, and any number of setup and exec actions, each holding typed parameter or input
 * values. The constructor opens the file and writes the root and sequence start tags at once.
 * Derived writers then call WriteSetup and WriteExec, which send each dictionary entry through a
 * per-type write table. Float vectors longer than MAX_EMBED_VEC_LEN go to numbered side .bin
 * files. Dispose closes the two open elements and the file, so it must come after the last action.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Base class for creating various ADH writers.
	/// </summary>
	[CLSCompliant(false)]
	public class BebopAdhWriterBase : IDisposable
	{
		/// <summary>
		/// Takes the writer instance as an argument so that the lambdas in the instance field
		/// tables can reach private members such as WriteParam.
		/// </summary>
		protected delegate void WriteMethod(BebopAdhWriterBase obj, string id, object val);

		#region Constants
        /// <summary>
        /// Bit counts up to this limit, with a codeword length of 1, are written inline as one bits
        /// element; longer or unspecified counts get one element per bit.
        /// </summary>
        protected const int MAX_SHORT_BITS_LEN = 64;
        /// <summary>
        /// Float arrays with more elements than this are written to an external binary file instead
        /// of inline float elements.
        /// </summary>
        protected const int MAX_EMBED_VEC_LEN = 2048;
        protected const string DATA_FILE_EXT = ".bin";
        protected const string DEFAULT_EXT = ".xml";
		/// <summary>
		/// Quoted text is copied literally, so every action gets a comment such as "Recorded at: "
		/// followed by local date, time with milliseconds and UTC offset.
		/// </summary>
		protected const string TIME_STAMP = "'Recorded at: 'yyyy-MM-dd HH:mm:ss.fff zzz";
		protected const string INPUT_VAR_FILE = "input";
		/// <summary>
		/// Compared case-insensitively in GenDataFileName so that this variable's data file uses
		/// the INPUT_VAR_FILE name instead of the id.
		/// </summary>
		protected const string INPUT_VAR_ID = "variableSampledV";
		protected const string DEFAULT_TEST_NAME = "SA-SAVED-TEST";
		#endregion

		#region XML constants
		protected const string XML_SCHEMA_NS = "http://www.w3.org/2001/XMLSchema-instance";
		protected const string ADH_NAMESPACE = "http://www.instruments.example/bebop/adh";
		protected const string ADH_SCHEMA_LOC = "http://www.instruments.example/bebop/adh adh-control.xsd";
		protected const string ADH_VERSION = "2.0";

		protected const string ELEMENT_BITS = "bits";
		protected const string ELEMENT_BIT_VEC = "bit_vec";
		protected const string ELEMENT_BOOL = "bool";
		protected const string ELEMENT_COMPLEX = "complex";
		protected const string ELEMENT_COMPLEX_VEC = "complex_vec";
		protected const string ELEMENT_DESCRIPTION = "description";
		protected const string ELEMENT_EXEC = "exec";
		protected const string ELEMENT_FILE = "file";
		protected const string ELEMENT_FLOAT = "float";
		protected const string ELEMENT_INPUT = "input";
		protected const string ELEMENT_INT = "int";
		protected const string ELEMENT_PARAMETER = "parameter";
		protected const string ELEMENT_REAL_VEC = "real_vec";
		protected const string ELEMENT_ROOT = "adh";
		protected const string ELEMENT_SCALAR = "scalar";
		protected const string ELEMENT_SEQUENCE = "sequence";
		protected const string ELEMENT_SET = "set";
		protected const string ELEMENT_SETUP = "setup";
		protected const string ELEMENT_STRING = "string";
		protected const string ELEMENT_X = "x";
		protected const string ELEMENT_Y = "y";

        protected const string ATTR_BATCH = "batch";
        protected const string ATTR_CODEWORD_LEN = "codeword_len";
		protected const string ATTR_ENABLED = "enabled";
		protected const string ATTR_FACADE = "facade";
		protected const string ATTR_FACADE_IDX = "facade-idx";
		protected const string ATTR_FORMAT = "format";
		protected const string ATTR_ID = "id";
		protected const string ATTR_INIT = "init";
		protected const string ATTR_LEN = "len";
		protected const string ATTR_MEDIATOR = "mediator";
		protected const string ATTR_SCHEMA_LOC = "schemaLocation";
		protected const string ATTR_START = "start";
		protected const string ATTR_VERSION = "version";
		protected const string ATTR_XML_NIL = "nil";
		protected const string ATTR_XML_NS = "xmlns";

		protected const string VALUE_ARB_BIN = "ARB_BIN";
		protected const string VALUE_BIT0 = "0";
		protected const string VALUE_BIT1 = "1";
		protected const string VALUE_FALSE = "false";
		protected const string VALUE_TRUE = "true";

        protected const string TYPE_COMPLEX = "complex";
        protected const string TYPE_REAL = "real";
        #endregion

        /// <summary>
        /// Owned by this instance; it is set to null by Dispose, and any write call after that
        /// fails.
        /// </summary>
        protected XmlWriter _writer;

        #region Properties
		/// <summary>
		/// Gets the full name, i.e. full path plus name of the file.
		/// </summary>
        public string FullName { get; private set; }
		public string BaseName { get; private set; }
		public string FilePath { get; private set; }
        #endregion

        #region Private members
		private bool _disposed = false;
		/// <summary>
		/// Maps a facade name to its batch name. It matches _EVDO_DOWN_FACADE_LUT except for the
		/// NEXTBOP_CDE entry.
		/// </summary>
		private static readonly Dictionary<string, string> _GEN_BATCH_FACADE_LUT =
			new Dictionary<string, string>() { { "NEXTBOP_CDE", "batch.NEXTBOP_CDE" },
											   { "NEXTBOP_NAU", "batch.NEXTBOP_NAU" },
											   { "NEXTBOP_ORU", "batch.NEXTBOP_ORU" } };

		private static readonly Dictionary<string, string> _EVDO_DOWN_FACADE_LUT =
			new Dictionary<string, string>() { { "NEXTBOP_CDE", "batch.EVDO_DOWNLINK_CDE" },
											   { "NEXTBOP_NAU", "batch.NEXTBOP_NAU" },
											   { "NEXTBOP_ORU", "batch.NEXTBOP_ORU" } };
		#endregion

		#region Internal members
		/// <summary>
		/// Maps a mediator name to its facade-to-batch table; only EVDODownlink uses the EVDO
		/// table.
		/// </summary>
		protected static readonly Dictionary<string, Dictionary<string, string>> _BATCH_MEDIATOR_LUT =
			new Dictionary<string, Dictionary<string, string>>() { { "WCDMADownlink", _GEN_BATCH_FACADE_LUT },
																   { "WCDMAUplink", _GEN_BATCH_FACADE_LUT },
																   { "cdma2kDownlink", _GEN_BATCH_FACADE_LUT },
																   { "cdma2kUplink", _GEN_BATCH_FACADE_LUT },
																   { "EVDODownlink", _EVDO_DOWN_FACADE_LUT },
																   { "EVDOUplink", _GEN_BATCH_FACADE_LUT } };
		/// <summary>
		/// Fallback for value types that have no entry in _WriteMethodLUT; it records a comment
		/// naming the type instead of a value.
		/// </summary>
		protected WriteMethod _DefaultWriteMethod = (obj, id, val) => { obj.WriteUnknownParam(id, val); };
		/// <summary>
		/// Lookup is by exact runtime type, so a long value or a subclass instance falls to
		/// _DefaultWriteMethod. Doubles share the float element, and booleans are spelled as
		/// lowercase true/false.
		/// </summary>
		protected Dictionary<Type, WriteMethod> _WriteMethodLUT =
			new Dictionary<Type, WriteMethod>() { { typeof(string), (obj, id, val) => { obj.WriteParam(ELEMENT_STRING, id, val); } },
												  { typeof(int), (obj, id, val) => { obj.WriteParam(ELEMENT_INT, id, val); } },
												  { typeof(float), (obj, id, val) => { obj.WriteParam(ELEMENT_FLOAT, id, val); } },
												  { typeof(double), (obj, id, val) => { obj.WriteParam(ELEMENT_FLOAT, id, val); } },
												  { typeof(bool), (obj, id, val) => { obj.WriteParam(ELEMENT_BOOL, id, ((bool)val) ? VALUE_TRUE : VALUE_FALSE); } },
												  { typeof(float[]), (obj, id, val) => { obj.WriteSimpleVec(id, val); } },
												  { typeof(XrayManagedVector<float[]>), (obj, id, val) => { obj.WriteXRayVec(id, val); } },
												  { typeof(XrayManagedBitVector<bool[]>), (obj, id, val) => { obj.WriteXRayBitVec(id, val); } } };
		#endregion

		#region Constructor / Destructor
		public BebopAdhWriterBase(string filename, string testname = null, string comment = null)
		{
			// Relative names resolve against the current directory. ".xml" is appended only when
			// there is no extension at all, so "run.dat" stays as it is.
			FullName = Path.GetFullPath(filename);
			if (!Path.HasExtension(FullName))
				FullName += DEFAULT_EXT;
            FilePath = Path.GetDirectoryName(FullName);
			BaseName = Path.GetFileNameWithoutExtension(FullName);

			// create directory if it doesn't exist
			DirectoryInfo di = new DirectoryInfo(FilePath);
			// Side .bin files are created in the same directory, so it must exist before any
			// writing.
			if (!di.Exists)
				di.Create();

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.NewLineChars = "\r\n";
			// None leaves newline characters in values as they are instead of normalising them to
			// NewLineChars.
			settings.NewLineHandling = NewLineHandling.None;
			settings.NewLineOnAttributes = false;

			_writer = XmlWriter.Create(FullName, settings);
			_disposed = false;
			// Leaves the root and sequence elements open; Dispose writes their end tags.
			WriteHeader(testname, comment);
		}

		/// <summary>
		/// Flushes the XML writer so all buffered XML is written to the file.
		/// </summary>
		public void Flush()
		{
			_writer.Flush();
		}

		/// <summary>
        /// The destructor of this class.
        /// </summary>
        ~BebopAdhWriterBase()
        {
			// Passes false so the finalizer never touches _writer, which may already have been
			// finalized itself.
			Dispose(false);
        }

		/// <summary>
        /// Finalizes this instance.
        /// </summary>
        public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
        #endregion

        /// <summary>
		/// Called by the user, executes Dispose() to close file handle and write end-of-file
        /// </summary>
		public void Close()
        {
			Dispose();
        }

		#region XML writing methods
        /// <summary>
        /// Opens the root element with version, xsi namespace and schemaLocation, then the sequence
        /// element. Neither element is closed here.
        /// </summary>
        private void WriteHeader(string testname, string comment)
        {
            #region XML header: XML/ADH version
			_writer.WriteStartElement(ELEMENT_ROOT, ADH_NAMESPACE);
            _writer.WriteAttributeString(ATTR_VERSION, ADH_VERSION);
            // Declares the xsi prefix on the root so that later nil and schemaLocation attributes
            // in XML_SCHEMA_NS use it.
            _writer.WriteAttributeString(ATTR_XML_NS, "xsi", null, XML_SCHEMA_NS);
			_writer.WriteAttributeString(ATTR_SCHEMA_LOC, XML_SCHEMA_NS, ADH_SCHEMA_LOC);
            #endregion
			// A null testname falls back to DEFAULT_TEST_NAME; an empty string is kept as given.
			if (testname == null) testname = DEFAULT_TEST_NAME;
            _writer.WriteStartElement(ELEMENT_SEQUENCE);
            _writer.WriteAttributeString(ATTR_ID, testname);
			_writer.WriteAttributeString(ATTR_ENABLED, VALUE_TRUE);
			if (comment != null)
				_writer.WriteElementString(ELEMENT_DESCRIPTION, comment);
        }

        /// <summary>
        /// Writes a self-closed setup element marked init="true", holding a timestamp comment and
        /// the parameter sets.
        /// </summary>
        protected void WriteSetup(string mediator, string facade, int facade_idx, params System.Collections.IDictionary[] param_sets)
        {
            _writer.WriteStartElement(ELEMENT_SETUP);
            WriteActionAttr(mediator, facade, facade_idx, true, null);
            WriteTimeStamp();
            WriteVarSets(ELEMENT_PARAMETER, param_sets);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Same layout as WriteSetup but without the init attribute, and with the values under an
        /// input element.
        /// </summary>
        protected void WriteExec(string mediator, string facade, int facade_idx, params System.Collections.IDictionary[] input_sets)
        {
            _writer.WriteStartElement(ELEMENT_EXEC);
            WriteActionAttr(mediator, facade, facade_idx, false, null);
			WriteTimeStamp();
            WriteVarSets(ELEMENT_INPUT, input_sets);
            _writer.WriteEndElement();
        }

		/// <summary>
		/// When facade is non-null, facade_idx is ignored; otherwise only the index is written. The
		/// batch attribute appears only when batch is non-null.
		/// </summary>
		protected void WriteActionAttr(string mediator, string facade, int facade_idx, bool init, string batch)
        {
            _writer.WriteAttributeString(ATTR_MEDIATOR, mediator);
            if (facade != null)
                _writer.WriteAttributeString(ATTR_FACADE, facade);
            else
                _writer.WriteAttributeString(ATTR_FACADE_IDX, facade_idx.ToString());
            if (init)
                _writer.WriteAttributeString(ATTR_INIT, VALUE_TRUE);
            if (batch != null)
                _writer.WriteAttributeString(ATTR_BATCH, batch);
        }

        protected void WriteTimeStamp() { _writer.WriteComment(DateTime.Now.ToString(TIME_STAMP)); }

        /// <summary>
        /// With no sets, nothing is written, not even an empty wrapper. One set writes its values
        /// directly under the element, and two or more each get their own set child.
        /// </summary>
        protected void WriteVarSets(string element, params System.Collections.IDictionary[] var_sets)
        {
            if (var_sets.Length == 0) return;
            _writer.WriteStartElement(element);
            if (var_sets.Length > 1)
            {
                for (int i = 0; i < var_sets.Length; ++i)
                {
                    _writer.WriteStartElement(ELEMENT_SET);
                    WriteVars(var_sets[i]);
                    _writer.WriteEndElement();
                }
            }
            else
            {
                WriteVars(var_sets[0]);
            }
            _writer.WriteEndElement();
        }

		private void WriteVars(System.Collections.IDictionary vars)
		{
			Type type = null;
			string key = null;
			WriteMethod func = null;
			// Entries with this key are always written as nil scalars, whatever their value.
			string skipWriteKey = "lteCsiZeroPowerConfigIndex";
			string entryKey = null;

			foreach (System.Collections.DictionaryEntry entry in vars)
			{
				key = entry.Key.ToString();

				// A null value is written as a nil scalar, because its type cannot choose a write
				// method.
				if (entry.Value == null)
				{
					WriteNullParam(key);
				}
				else
				{
					// The cast requires string keys for every entry with a non-null value.
					entryKey = (string)entry.Key;
					if(entryKey == skipWriteKey)
					{
						WriteNullParam(key);
						continue;
					}

					type = entry.Value.GetType();
					// Example: a float[] of 3000 elements maps to WriteSimpleVec, which sends it
					// to an external file; an Int64 maps to the default and becomes an
					// unsupported-type comment.
					func = _WriteMethodLUT.ContainsKey(type) ? _WriteMethodLUT[type] : _DefaultWriteMethod;
					func(this, key, entry.Value);
				}
            }
		}

		/// <summary>
		/// Writes one element with an id attribute. Its text is the invariant-culture form of val,
		/// so 1.5 is written as "1.5" under any locale; a null val sets xsi:nil="true" instead.
		/// </summary>
		private void WriteParam(string element, string id, object val)
		{
			_writer.WriteStartElement(element);
			_writer.WriteAttributeString(ATTR_ID, id);
			if (val != null)
			{
				try
				{
					_writer.WriteValue(Convert.ToString(val, CultureInfo.InvariantCulture));
				}
				catch (Exception)
				{
				}
			}
			else
			{
				_writer.WriteAttributeString(ATTR_XML_NIL, XML_SCHEMA_NS, VALUE_TRUE);
			}
			_writer.WriteEndElement();
		}

		private void WriteNullParam(string id) { WriteParam(ELEMENT_SCALAR, id, null); }

		private void WriteSimpleVec(string id, object val)
        {
            float[] data = (float[])val;
            _writer.WriteStartElement(ELEMENT_REAL_VEC);
            _writer.WriteAttributeString(ATTR_ID, id);
			// The limit is inclusive: 2048 floats are embedded, 2049 go to a file.
			if (data.Length <= MAX_EMBED_VEC_LEN)
                WriteRealVec(data);
            else
				WriteExternalVec(id, data, false);
            _writer.WriteEndElement();
        }

		protected void WriteUnknownParam(string id, object val) { _writer.WriteComment(String.Format("Unsupport data type: ID = \"{0}\", Value Type = \"{1}\""
            , id, val.GetType().FullName)); }

        protected virtual void WriteVec(string id, object val)
        {
            // this method needs overriden by derived classes
        }

        /// <summary>
        /// Writes a ManagedVector as real_vec or complex_vec, chosen by a case-insensitive compare
        /// of vec.Type with "complex".
        /// </summary>
        protected void WriteXRayVec(string id, object val)
		{
			XrayManagedVector<float[]> vec = (XrayManagedVector<float[]>)val;
			Type type = vec.Data.GetType();
			if (type != typeof(float[]))
			{
				WriteUnknownParam(id, type);
				return;
			}

			bool is_complex = (String.Compare(vec.Type, TYPE_COMPLEX, true) == 0);
			_writer.WriteStartElement(is_complex ? ELEMENT_COMPLEX_VEC : ELEMENT_REAL_VEC);
			_writer.WriteAttributeString(ATTR_ID, id);
			int total_length = 0;
			bool first_half_only = false;
			IEnumerable<float> fb_data = null;
			if (type == typeof(float[]))
			{
				float[] data = vec.Data;
				total_length = data.Length;
				fb_data = data;
				if (vec.Length != 0)
				{
					// ADH counts complex values as pairs, so a Length of 10 interleaved floats is
					// written as len="5".
					int length = is_complex ? (vec.Length / 2) : vec.Length;	// length is simple-column based for ADH
					_writer.WriteAttributeString(ATTR_LEN, length.ToString());
				}
				if (vec.DataStartIndex != 0)
				{
					// The start index is also converted to pairs, rounding up. DataStartIndex 3
					// gives start="2", and because 3 is odd, first_half_only is true: the data
					// begins with an imaginary part.
					int start = is_complex ? ((vec.DataStartIndex + 1) / 2) : vec.DataStartIndex;	// start is simple-column based for ADH
					_writer.WriteAttributeString(ATTR_START, start.ToString());
                    first_half_only = is_complex && ((vec.DataStartIndex % 2) != 0);
				}
			}
			// The decision uses the full array length, not vec.Length. The external file gets the
			// raw floats plus a leading 0.0 when first_half_only, matching the inline pairing.
			if ((total_length > MAX_EMBED_VEC_LEN) && (fb_data != null))
				WriteExternalVec(id, fb_data, first_half_only);
			else if (is_complex)
				WriteComplexVec(vec.Data, first_half_only);
			else
				WriteRealVec(vec.Data);
			_writer.WriteEndElement();
		}

		/// <summary>
		/// Accepts any enumerable and writes each item as its own float element; a null sequence
		/// writes nothing.
		/// </summary>
		protected void WriteRealVec(System.Collections.IEnumerable vec)
		{
			if (vec == null) return;

			foreach (object val in vec)
				_writer.WriteElementString(ELEMENT_FLOAT, Convert.ToString(val, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Pairs consecutive values as x and y. With needs_offset, the first value pairs with x
		/// "0", so [a,b,c] becomes (0,a),(b,c). A trailing unpaired real value is dropped.
		/// </summary>
		protected void WriteComplexVec(System.Collections.IEnumerable vec, bool needs_offset)
		{
			if (vec == null) return;

			bool real_first = !needs_offset;
			object real_part = "0";
			foreach (object val in vec)
			{
				if (real_first)
				{
					real_part = val;
				}
				else
				{
					_writer.WriteStartElement(ELEMENT_COMPLEX);
					_writer.WriteElementString(ELEMENT_X, Convert.ToString(real_part, CultureInfo.InvariantCulture));
					_writer.WriteElementString(ELEMENT_Y, Convert.ToString(val, CultureInfo.InvariantCulture));
					_writer.WriteEndElement();
				}
				real_first = !real_first;
			}
		}

		/// <summary>
		/// The file element holds only the file name, so the reader must find the .bin next to the
		/// XML. Values are written as raw floats by BinaryWriter.
		/// </summary>
		protected void WriteExternalVec(string id, IEnumerable<float> vec, bool needs_offset)
		{
			if (vec == null) return;

			string filename = GenDataFileName(id);
			_writer.WriteStartElement(ELEMENT_FILE);
			_writer.WriteAttributeString(ATTR_FORMAT, VALUE_ARB_BIN);
			_writer.WriteValue(Path.GetFileName(filename));
			// FileMode.Create overwrites, but GenDataFileName has already chosen a name that does
			// not exist yet.
			using (FileStream fs = File.Open(filename, FileMode.Create))
			{
				using (BinaryWriter wb = new BinaryWriter(fs))
				{
					if (needs_offset)
						wb.Write((float)0.0);
					foreach (float val in vec)
						wb.Write(val);
				}
			}
			_writer.WriteEndElement();
		}

		protected virtual void WriteBitVec(string id, object val)
        {
            // this method needs overriden by derived classes
        }

        /// <summary>
        /// Writes a ManagedBitVector. A CodeWordLength below 1 is treated as 1.
        /// </summary>
        private void WriteXRayBitVec(string id, object val)
        {
            XrayManagedBitVector<bool[]> bo_vec = (XrayManagedBitVector<bool[]>)val;
            Type type = bo_vec.Data.GetType();
            if (type != typeof(bool[]))
            {
                WriteUnknownParam(id, type);
                return;
            }

            int code_word_len = Math.Max(1, bo_vec.CodeWordLength);
			int num_words = 0;
			if (type == typeof(bool[]))
			{
				bool[] data = bo_vec.Data;
				// A positive Length is taken as the word count. Otherwise the count is derived:
				// 128 bits with codeword length 64 give 2 words.
				num_words = ((bo_vec.Length <= 0) ? (data.Length / code_word_len) : bo_vec.Length);
			}

			WriteBitVec(bo_vec.Data, id, code_word_len, num_words);
        }

		/// <summary>
		/// With a codeword length of 1, num_words is a bit count that chooses the inline or per-bit
		/// form. Otherwise the bits are grouped into codewords, each written as one bits element of
		/// digits.
		/// </summary>
		protected void WriteBitVec(IEnumerable<bool> bit_vec, string id, int codeword_len, int num_words)
        {
			if (codeword_len <= 1)
			{
				if ((num_words <= 0) || (num_words > MAX_SHORT_BITS_LEN))
					WriteLongBits(bit_vec, id, num_words);
				else
					WriteShortBits(bit_vec, id, num_words);
				return;
			}

            _writer.WriteStartElement(ELEMENT_BIT_VEC);
            if (id != null)
                _writer.WriteAttributeString(ATTR_ID, id);
            _writer.WriteAttributeString(ATTR_CODEWORD_LEN, codeword_len.ToString());

			// Reused for every word. Bits left over after the last full word are never written: 10
			// bits with length 4 give two words.
			bool[] codeword = new bool[codeword_len];
			int word_count = 0;
			int w = 0;
			foreach (bool val in bit_vec)
			{
				codeword[w++] = val;
				if (w >= codeword_len)
				{
					WriteShortBits(codeword, null, -1);
					w = 0;
					// A num_words of zero or less writes every full word in the sequence.
					if (num_words > 0)
					{
						++word_count;
						if (word_count >= num_words)
							break;
					}
				}
			}

            _writer.WriteEndElement();
		}

		private void WriteLongBits(IEnumerable<bool> bit_vec, string id, int num_bits)
        {
            _writer.WriteStartElement(ELEMENT_BIT_VEC);
            if (id != null)
                _writer.WriteAttributeString(ATTR_ID, id);

			int bit_count = 0;
			foreach (bool bit in bit_vec)
			{
				_writer.WriteElementString(ELEMENT_BITS, bit ? VALUE_BIT1 : VALUE_BIT0);
				// A num_bits of zero or less writes every bit in the sequence.
				if (num_bits > 0)
				{
					++bit_count;
					if (bit_count >= num_bits)
						break;
				}
			}

            _writer.WriteEndElement();
        }

		private void WriteShortBits(IEnumerable<bool> bit_vec, string id, int num_bits)
        {
            _writer.WriteStartElement(ELEMENT_BITS);
            if (id != null)
                _writer.WriteAttributeString(ATTR_ID, id);

			int bit_count = 0;
			foreach (bool bit in bit_vec)
			{
				// Each call appends to one text node, so five bits are written as a digit string
				// such as "10110".
				_writer.WriteValue(bit ? VALUE_BIT1 : VALUE_BIT0);
				if (num_bits > 0)
				{
					++bit_count;
					if (bit_count >= num_bits)
						break;
				}
			}

            _writer.WriteEndElement();
        }

		/// <summary>
		/// Example: base "run" and id "gain" give "run-gain.bin". If that name exists, the name
		/// comes from the pattern "run-gain-{0}.bin" through GetNextFilename.
		/// </summary>
		private string GenDataFileName(string id)
        {
            if (String.Compare(id, INPUT_VAR_ID, true) == 0)
                id = INPUT_VAR_FILE;
            string filename = Path.Combine(FilePath, BaseName + "-" + id + DATA_FILE_EXT);
            if (!File.Exists(filename))
                return filename;
            else
            {
                filename = Path.Combine(FilePath, BaseName + "-" + id + "-{0}" + DATA_FILE_EXT);
                return GetNextFilename(filename);
            }
		}

		/// <summary>
		/// Doubles the index until a name is free, then binary-searches between the last taken and
		/// first free index. Example: -1, -2 and -3 exist, so the range becomes [2,4), test 3
		/// exists, and "-4" is returned. This assumes taken indices run from 1 without gaps.
		/// </summary>
		private static string GetNextFilename(string pattern)
        {
            int step = 1;
            int current = step + 1;
            string name = String.Format(pattern, step);
            // If formatting does not change the pattern, it has no {0}, and no index could be
            // placed.
            if (name == pattern)
                // there's no 1st place holder in pattern
                throw new ArgumentException("No place holder for file name index in pattern!", "pattern");
            else if (!File.Exists(name))
                return name;
                
            // step 1: find a proper range, e.g. [1, 2)
            while (File.Exists(String.Format(pattern, current)))
            {
                step = current;
                current <<= 1;
            }
            
            // step 2: use binary search to locate that number
            while (current != step + 1)
            {
                // Keeps step on a taken index and current on a free one until they are adjacent;
                // current is then the answer.
                int test = (current + step) >> 1;
                if (File.Exists(String.Format(pattern, test)))
                    step = test;
                else
                    current = test;
            }
            
            return String.Format(pattern, current);
        }
		#endregion

		#region Dispose-related methods
		// override this method to add any clean of resources
        protected virtual void Dispose(bool disposing)
        {
			// Makes repeated Dispose or Close calls, and the later finalizer call, do nothing.
			if(_disposed) // guard against multiple disposing
				return;
			if (disposing)
			{
				if (_writer != null)
				{
					// Closes the sequence and then the root element opened in WriteHeader; any
					// action elements were already closed by their own methods.
					_writer.WriteEndElement();
					_writer.WriteEndElement();
					_writer.Flush();
					_writer.Close();
				}
			}
			// Cleared on both paths so that writes after disposal fail instead of adding to a
			// closed document.
			_writer = null;
			_disposed = true;
		}
        #endregion
    }

	[CLSCompliant(false)]
	public class BebopAdhWriterForXRay : BebopAdhWriterBase
	{
		#region Constructor
		public BebopAdhWriterForXRay(string filename, string testname = null, string comment = null)
            : base(filename, testname, comment)
		{
		}

        /// <summary>
        /// Help method to write both parameter and input, used by XRay client sequencing
        /// </summary>
        public void WriteSequence(string mediator, string facade, int facade_idx, System.Collections.IDictionary[] parameters, System.Collections.IDictionary[] inputs)
        {
            // Setup is written before exec for the same mediator and facade, so a reader sees the
            // parameters before the inputs.
            WriteSetup(mediator, facade, facade_idx, parameters);
            WriteExec(mediator, facade, facade_idx, inputs);
        }
		#endregion
	}
}
