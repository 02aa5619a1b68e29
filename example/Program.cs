/*
 * A command-line front end that reads one file with one library and prints what it finds. Main
 * picks a routine from the first argument and the argument count. It returns 1 after printing the
 * usage line when no routine fits, and 0 after a routine returns. Exceptions from the libraries
 * are not caught and leave Main.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HPF;
using PDFReportGenerator;
using TELLEMEX;
using VelleRel.TrignoSummary;

namespace Example
{
    /// <summary>
    /// One verb per library, each printing what it read.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the verb is empty, matches no branch and leads to the usage
            // message.
            string verb = args.Length > 0 ? args[0] : "";
            // The counts include the verb itself. Summary takes exactly two more arguments, and
            // pdf takes at least a template and an output, with any further arguments read as
            // TAG=TEXT pairs.
            if (verb == "summary" && args.Length == 3)
                Summary(args[1], args[2]);
            else if (verb == "hpf" && args.Length == 2)
                Hpf(args[1]);
            else if (verb == "tellemex" && args.Length == 2)
                Tellemex(args[1]);
            else if (verb == "pdf" && args.Length >= 3)
                Pdf(args[1], args[2], args.Skip(3));
            else
            {
                Console.Error.WriteLine("usage: summary FILE GROUP | hpf FILE | tellemex FILE | pdf TEMPLATE OUTPUT TAG=TEXT...");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// VelleRel: the channels whose name holds the group, over relative time with gain 1.
        /// </summary>
        private static void Summary(string file, string group)
        {
            SummaryModel model = new SummaryModel(file, false, 1f, group, TimeRangeType.Relative);
            foreach (SummaryChannel channel in model.ChannelModelList)
            {
                Console.WriteLine($"{channel.ChannelName}: peak {channel.PeakValue}, mean {channel.MeanValue}");
            }
            // The O format prints each time as round-trip ISO 8601 text.
            Console.WriteLine($"start {model.StartDateTime:O}, end {model.EndDateTime:O}");
        }

        private static void Hpf(string file)
        {
            HPFReader reader = new HPFReader(file);
            for (int i = 0; i < reader.GetChannelCount(); i++)
            {
                Console.WriteLine($"{reader.GetChannelName(i)}: {reader.GetChannelUnit(i)}, {reader.GetPerChannelSampleRate(i)} Hz, {reader.GetData(i).Length} samples");
            }
            Console.WriteLine($"recorded {reader.GetRecordingDate()}; test run {reader.GetTestRunName()}, set run {reader.GetSetRunName()}, rep run {reader.GetRepRunName()}; "
                + $"test config {reader.GetTestConfigName()}; subject {reader.GetSubjectName()}; operator {reader.GetOperatorName()}; comments {reader.GetComments()}");
            reader.Close();
        }

        private static void Tellemex(string file)
        {
            // The using block closes the file stream even when reading throws.
            using (FileStream stream = File.OpenRead(file))
            {
                TELLEMEXReader reader = new TELLEMEXReader(stream);
                Console.WriteLine($"{reader.TotalFrames} frames");
                foreach (TELLEMEXParameter parameter in reader.ReadParameterList())
                {
                    string values = "";
                    // Values are read only for float and int value parameters, with the byte size
                    // cast to int. Any other parameter prints just its name and kind.
                    if (parameter is TELLEMEXFloatValueParameter floats)
                        values = ": " + string.Join(", ", reader.ReadFloatValueParameter(floats, (int)parameter.ParameterByteSize));
                    else if (parameter is TELLEMEXIntValueParameter ints)
                        values = ": " + string.Join(", ", reader.ReadIntValueParameter(ints, (int)parameter.ParameterByteSize));
                    Console.WriteLine($"{parameter.Name} ({parameter.ParameterType}){values}");
                }
                Console.WriteLine("first frame: " + string.Join(", ", reader.ReadDataFrame()));
            }
        }

        /// <summary>
        /// Each TAG=TEXT places TEXT under the template's paragraph section TAG.
        /// </summary>
        private static void Pdf(string template, string output, IEnumerable<string> texts)
        {
            // Split with a count of 2 cuts at the first '=' only, so "A=x=y" gives "A" and "x=y".
            // An argument with no '=' gives a one-element array, which throws
            // IndexOutOfRangeException when the dictionary is built.
            Dictionary<string, List<string>> sections = texts.Select(t => t.Split(new[] { '=' }, 2))
                .GroupBy(t => t[1]).ToDictionary(g => g.Key, g => g.Select(t => t[0]).ToList());
            new PDFReport().GeneratePDF(output, template, null, sections);
            // The printed path gains ".pdf" unless output already ends with it. The check is
            // case-sensitive, so "out.PDF" prints as "out.PDF.pdf".
            Console.WriteLine("wrote " + (output.EndsWith(".pdf") ? output : output + ".pdf"));
        }
    }
}
