/*
 * Exercises BebopAdhWriterForXRay end to end. Each test writes into a per-instance temp folder,
 * loads the result back with LINQ to XML and checks element names, attributes and values in the
 * adh namespace. Write and Var are shared helpers. xUnit makes a new instance for each test, so
 * every test gets its own folder, and Dispose deletes that folder afterwards.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Agilent.SA.InstInterfaces;
using Xunit;

namespace XRayInterface.Tests
{
	public class BebopAdhWriterTests : IDisposable
	{
		static readonly XNamespace Adh = "http://www.instruments.example/bebop/adh";
		static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

		/// <summary>
		/// Uses the "N" Guid format of 32 hex digits without hyphens, so repeated or concurrent
		/// runs never share a folder.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "xray-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// The folder may not exist if a test stopped before writing. Passing true also removes
			// any .bin files written beside the XML.
			if (Directory.Exists(_dir))
				Directory.Delete(_dir, true);
		}

		// Writes one sequence of the given parameter and input sets and returns the file read back
		XDocument Write(IDictionary[] parameters, IDictionary[] inputs, string name = "seq.xml")
		{
			var writer = new BebopAdhWriterForXRay(Path.Combine(_dir, name), "T1", "bench");
			writer.WriteSequence("M", "F", 0, parameters, inputs);
			writer.Close();
			// Loads from FullName rather than the requested path, because the writer may change
			// the name, as the last test shows.
			return XDocument.Load(writer.FullName);
		}

		XElement Var(XDocument doc, string id)
		{
			// Single throws if the id is missing or repeated, so every lookup also asserts that
			// the id is unique in the document.
			return doc.Descendants().Single(e => (string)e.Attribute("id") == id);
		}

		[Fact]
		public void WriteSequence_WritesSetupAndExecOfEachCall()
		{
			string path = Path.Combine(_dir, "sequence.xml");
			// The test relies on Dispose at the end of the using block to finish the file, the
			// same way Write relies on Close.
			using (var writer = new BebopAdhWriterForXRay(path, "T1", "bench"))
			{
				writer.WriteSequence("M", "F", 0,
					new IDictionary[] { new Hashtable { { "s", "abc" }, { "i", 5 }, { "d", 2.0 }, { "b", true } } },
					new IDictionary[] { new Hashtable { { "v", new float[] { 1, 2 } } } });
				// Passing a null facade with index 3 checks that facade-idx replaces the facade
				// attribute. Two parameter Hashtables should become two set elements.
				writer.WriteSequence("M2", null, 3,
					new IDictionary[] { new Hashtable { { "a", 1 } }, new Hashtable { { "b", false } } },
					new IDictionary[0]);
			}

			XElement root = XDocument.Load(path).Root;
			Assert.Equal(Adh + "adh", root.Name);
			Assert.Equal("2.0", (string)root.Attribute("version"));
			Assert.Equal("http://www.instruments.example/bebop/adh adh-control.xsd", (string)root.Attribute(Xsi + "schemaLocation"));
			XElement seq = root.Element(Adh + "sequence");
			Assert.Equal("T1", (string)seq.Attribute("id"));
			Assert.Equal("true", (string)seq.Attribute("enabled"));
			Assert.Equal("bench", (string)seq.Element(Adh + "description"));

			// Skip(1) drops the description, leaving setup and exec elements in call order. The
			// first setup carries init="true" and its exec carries no init.
			XElement[] actions = seq.Elements().Skip(1).ToArray();
			Assert.Equal(new[] { "setup", "exec", "setup", "exec" }, actions.Select(e => e.Name.LocalName));
			Assert.Equal("M", (string)actions[0].Attribute("mediator"));
			Assert.Equal("F", (string)actions[0].Attribute("facade"));
			Assert.Equal("true", (string)actions[0].Attribute("init"));
			Assert.Null(actions[1].Attribute("init"));
			XElement parameter = actions[0].Element(Adh + "parameter");
			Assert.Equal("abc", (string)parameter.Element(Adh + "string"));
			Assert.Equal("5", (string)parameter.Element(Adh + "int"));
			// The double 2.0 is written as "2" inside a float element, so doubles lose trailing
			// zeros.
			Assert.Equal("2", (string)parameter.Element(Adh + "float"));
			Assert.Equal("true", (string)parameter.Element(Adh + "bool"));
			// A plain float[] input becomes real_vec with one child per element.
			Assert.Equal(new[] { "1", "2" }, actions[1].Element(Adh + "input").Element(Adh + "real_vec").Elements().Select(e => e.Value));

			Assert.Equal("3", (string)actions[2].Attribute("facade-idx"));
			Assert.Null(actions[2].Attribute("facade"));
			Assert.Equal(2, actions[2].Element(Adh + "parameter").Elements(Adh + "set").Count());
			Assert.Equal("false", (string)actions[2].Descendants(Adh + "bool").Single());
			Assert.Empty(actions[3].Elements(Adh + "input"));
		}

		[Fact]
		public void NullsAndUnsupportedTypes()
		{
			// A null value and the key lteCsiZeroPowerConfigIndex both come out as empty nil
			// scalars. The long value gets only an XML comment naming its id and CLR type.
			XDocument doc = Write(new IDictionary[] { new Hashtable { { "n", null }, { "lteCsiZeroPowerConfigIndex", 3 }, { "l", 7L } } }, new IDictionary[0]);

			foreach (string id in new[] { "n", "lteCsiZeroPowerConfigIndex" })
			{
				XElement scalar = Var(doc, id);
				Assert.Equal("scalar", scalar.Name.LocalName);
				Assert.Equal("true", (string)scalar.Attribute(Xsi + "nil"));
				Assert.Equal("", scalar.Value);
			}
			// The comment text is compared exactly, including the quoted id and the full type
			// name.
			Assert.Contains(doc.DescendantNodes().OfType<XComment>(),
				c => c.Value == "Unsupport data type: ID = \"l\", Value Type = \"System.Int64\"");
		}

		[Fact]
		public void EmbeddedVectors_GiveLenAndStartInSamples()
		{
			// Len and start are given in samples. The real vector's length 4 and start 1 stay as
			// they are. The complex vector's length 6 and start index 3 come out as len 3 and
			// start 2. The type text "Complex" with a capital C is still treated as complex.
			XDocument doc = Write(new IDictionary[0], new IDictionary[] { new Hashtable {
				{ "r", new XrayManagedVector<float[]>(new float[] { 1, 2, 3, 4 }, 4, 1, "real") },
				{ "c", new XrayManagedVector<float[]>(new float[] { 1, 2, 3, 4, 5, 6 }, 6, 3, "Complex") } } });

			XElement real = Var(doc, "r");
			Assert.Equal("real_vec", real.Name.LocalName);
			Assert.Equal("4", (string)real.Attribute("len"));
			Assert.Equal("1", (string)real.Attribute("start"));
			Assert.Equal(new[] { "1", "2", "3", "4" }, real.Elements().Select(e => e.Value));

			XElement complex = Var(doc, "c");
			Assert.Equal("complex_vec", complex.Name.LocalName);
			Assert.Equal("3", (string)complex.Attribute("len"));
			Assert.Equal("2", (string)complex.Attribute("start"));
			Assert.Equal(new[] { "0,1", "2,3", "4,5" },
				complex.Elements(Adh + "complex").Select(e => e.Element(Adh + "x").Value + "," + e.Element(Adh + "y").Value));
		}

		[Fact]
		public void Floats_AreWrittenWithAPointUnderAnyCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE uses a comma as the decimal separator, so these asserts catch any formatting
			// that follows the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				XDocument doc = Write(new IDictionary[] { new Hashtable { { "f", 1.5f }, { "d", -2.25 } } }, new IDictionary[] { new Hashtable {
					{ "v", new float[] { 0.5f } }, { "c", new XrayManagedVector<float[]>(new float[] { 0.5f, 1.5f }, 2, 0, "complex") } } });

				Assert.Equal("1.5", Var(doc, "f").Value);
				Assert.Equal("-2.25", Var(doc, "d").Value);
				Assert.Equal("0.5", Var(doc, "v").Value);
				// The x and y texts of the single complex sample join in Value, which gives "0.5"
				// directly followed by "1.5".
				Assert.Equal("0.51.5", Var(doc, "c").Value);
			}
			finally
			{
				// Restored in finally so that a failed assert does not leave de-DE set for later
				// tests.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void LargeVectors_GoToFreeBinFilesBesideTheXml()
		{
			// An empty big-input-1.bin already exists, so the writer skips that name and the
			// second vector lands in big-input-2.bin.
			Directory.CreateDirectory(_dir);
			File.WriteAllBytes(Path.Combine(_dir, "big-input-1.bin"), new byte[0]);
			// Vectors of 2049 floats are written to ARB_BIN side files and are referenced from
			// file elements instead of being written inline.
			float[] data = Enumerable.Range(0, 2049).Select(i => (float)i).ToArray();
			XDocument doc = Write(new IDictionary[0], new IDictionary[] {
				new Hashtable { { "variableSampledV", data } },
				new Hashtable { { "variableSampledV", new XrayManagedVector<float[]>(data, 2049, 1, "complex") } } }, "big.xml");

			Assert.Equal(new[] { "big-input.bin", "big-input-2.bin" }, doc.Descendants(Adh + "file").Select(e => e.Value));
			Assert.All(doc.Descendants(Adh + "file"), e => Assert.Equal("ARB_BIN", (string)e.Attribute("format")));
			Assert.Equal(data, ReadFloats("big-input.bin"));
			// For the complex vector with start index 1, the file holds one extra 0 float ahead of
			// the 2049 values, 2050 floats in all.
			Assert.Equal(new float[] { 0 }.Concat(data), ReadFloats("big-input-2.bin"));
		}

		float[] ReadFloats(string name)
		{
			byte[] bytes = File.ReadAllBytes(Path.Combine(_dir, name));
			// Reads the file as consecutive 4-byte floats in machine byte order. Integer division
			// drops any trailing partial float.
			return Enumerable.Range(0, bytes.Length / 4).Select(i => BitConverter.ToSingle(bytes, i * 4)).ToArray();
		}

		[Fact]
		public void BitVectors_AsShortBitsLongBitsOrCodewords()
		{
			// 65 alternating bits, true at every even index starting from 0.
			bool[] bits = Enumerable.Range(0, 65).Select(i => i % 2 == 0).ToArray();
			// Arguments are data, Length and CodeWordLength. The first vector's length 3 gives one
			// bits element, "101", from its first three bools. The second, with length 0, gives a
			// bit_vec with one bits element per bit. The third, with length 2 and codeword 4,
			// gives two 4-bit words, "1010" each.
			XDocument doc = Write(new IDictionary[] { new Hashtable {
				{ "short", new XrayManagedBitVector<bool[]>(new[] { true, false, true, true }, 3, 1) },
				{ "long", new XrayManagedBitVector<bool[]>(bits, 0, 0) },
				{ "words", new XrayManagedBitVector<bool[]>(bits, 2, 4) } } }, new IDictionary[0]);

			XElement shortBits = Var(doc, "short");
			Assert.Equal("bits", shortBits.Name.LocalName);
			Assert.Equal("101", shortBits.Value);

			XElement longBits = Var(doc, "long");
			Assert.Equal("bit_vec", longBits.Name.LocalName);
			Assert.Equal(bits.Select(b => b ? "1" : "0"), longBits.Elements(Adh + "bits").Select(e => e.Value));

			XElement words = Var(doc, "words");
			Assert.Equal("bit_vec", words.Name.LocalName);
			Assert.Equal("4", (string)words.Attribute("codeword_len"));
			Assert.Equal(new[] { "1010", "1010" }, words.Elements(Adh + "bits").Select(e => e.Value));
		}

		[Fact]
		public void NameWithoutExtension_GetsXmlInAFolderThatIsMade()
		{
			// With no extension, id or description, the writer appends .xml, creates the missing
			// "new" folder, uses the id SA-SAVED-TEST and leaves the sequence empty.
			var writer = new BebopAdhWriterForXRay(Path.Combine(_dir, "new", "seq"));
			// Dispose alone, without any WriteSequence call, still produces a loadable file.
			writer.Dispose();

			Assert.Equal(Path.Combine(_dir, "new", "seq.xml"), writer.FullName);
			XElement seq = XDocument.Load(writer.FullName).Root.Element(Adh + "sequence");
			Assert.Equal("SA-SAVED-TEST", (string)seq.Attribute("id"));
			Assert.Empty(seq.Elements());
		}
	}
}
