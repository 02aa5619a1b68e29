using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SummaryApp
{
    /// <summary>
    /// Reads a workspace file: the recordings of one group with their accuracy thresholds and saved
    /// intervals, e.g.
    /// &lt;Workspace Name="..."&gt;&lt;File Path="..." Name="..." AccuracyThreshold="0.8"&gt;&lt;Interval Label="A" Start="12.5" Stop="14"/&gt;&lt;/File&gt;&lt;/Workspace&gt;.
    /// Numbers are in the invariant culture; a malformed file throws.
    /// </summary>
    public static class Workspace
    {
        public static Group Parse(string path)
        {
            XElement root = XDocument.Load(path).Root;
            return new Group
            {
                Name = (string)root.Attribute("Name"),
                Files = root.Elements("File").Select(file => new GroupFile
                {
                    FilePath = (string)file.Attribute("Path"),
                    FileName = (string)file.Attribute("Name"),
                    AccuracyThreshold = float.Parse((string)file.Attribute("AccuracyThreshold"), CultureInfo.InvariantCulture),
                    Intervals = file.Elements("Interval").Select(interval => new GroupInterval
                    {
                        Label = (string)interval.Attribute("Label"),
                        StartTime = double.Parse((string)interval.Attribute("Start"), CultureInfo.InvariantCulture),
                        StopTime = double.Parse((string)interval.Attribute("Stop"), CultureInfo.InvariantCulture)
                    }).ToList()
                }).ToList()
            };
        }
    }

    public class Group
    {
        public string Name { get; set; }
        public List<GroupFile> Files { get; set; }
    }

    public class GroupFile
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public float AccuracyThreshold { get; set; }
        public List<GroupInterval> Intervals { get; set; }
    }

    /// <summary>
    /// A saved interval, its times in seconds from the start of the recording.
    /// </summary>
    public class GroupInterval
    {
        public string Label { get; set; }
        public double StartTime { get; set; }
        public double StopTime { get; set; }
    }
}
