/*
 * Checks for exactly one path argument and exits with 1 otherwise, then writes one call's
 * parameter set and an input holding a four-float complex vector, and echoes the XML.
 */
using System;
using System.Collections;
using System.IO;
using Agilent.SA.InstInterfaces;

// Writes one ADH sequence with BebopAdhWriterForXRay and prints the file it wrote.
if (args.Length != 1)
{
	Console.Error.WriteLine("usage: WriteAdh <file>");
	return 1;
}

var writer = new BebopAdhWriterForXRay(args[0], "EXAMPLE", "Written by the WriteAdh example");
writer.WriteSequence("WCDMADownlink", "NEXTBOP_CDE", 0,
	new IDictionary[] { new Hashtable { { "carrier", "C1" }, { "numSlots", 15 }, { "power", -10.0 }, { "enabled", true } } },
	new IDictionary[] { new Hashtable { { "variableSampledV", new XrayManagedVector<float[]>(new float[] { 1, 0, 0, 1 }, 4, 0, "complex") } } });
writer.Close();
// FullName can differ from args[0], because the writer may add an .xml extension.
Console.Write(File.ReadAllText(writer.FullName));
return 0;
