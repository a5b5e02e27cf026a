using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Norrano.ULightingEffects.Metadata.SPD
{
    /// <summary>
    /// One memory module of the SPD dump: manufacturer, part number and the SPD bytes the vendor
    /// checks read (element X140 is SPD byte 0x140, decimal text).
    /// </summary>
    public class MemorySPDInfo
    {
        public string Manufacture { get; set; } = "";
        public string PartNumber { get; set; } = "";
        public int X140 { get; set; }
        public int X141 { get; set; }
        public int X161 { get; set; }
        public int X162 { get; set; }
        public int X168 { get; set; }
        public int XC8 { get; set; }
        public int XC9 { get; set; }
        public int XCA { get; set; }
        public int XCB { get; set; }
    }

    /// <summary>
    /// The SPD dump file (root MemorySPDInfos, one MemorySPDInfo element per module), shared by all
    /// memory devices: CreateInstance hands out the one instance, reread from the file each time
    /// (spddump rewrites it), and Refresh rereads FilePath.
    /// </summary>
    public class MemorySPDDumpFile
    {
        private static MemorySPDDumpFile instance;
        private static readonly object lockObj = new object();

        public string FilePath { get; set; } = "";
        public List<MemorySPDInfo> SPDInfos { get; private set; } = new List<MemorySPDInfo>();

        public static MemorySPDDumpFile CreateInstance(string _path)
        {
            lock (lockObj)
            {
                if (instance == null)
                {
                    instance = new MemorySPDDumpFile();
                    instance.FilePath = _path;
                }
                instance.Refresh();
                return instance;
            }
        }

        public void Refresh()
        {
            List<MemorySPDInfo> lstInfo = new List<MemorySPDInfo>();
            if (File.Exists(FilePath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(FilePath);
                XmlNode root = xmlDoc.SelectSingleNode("MemorySPDInfos");
                if (root != null)
                {
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        MemorySPDInfo info = new MemorySPDInfo();
                        info.Manufacture = Text(node, "Manufacture");
                        info.PartNumber = Text(node, "PartNumber");
                        info.X140 = Number(node, "X140");
                        info.X141 = Number(node, "X141");
                        info.X161 = Number(node, "X161");
                        info.X162 = Number(node, "X162");
                        info.X168 = Number(node, "X168");
                        info.XC8 = Number(node, "XC8");
                        info.XC9 = Number(node, "XC9");
                        info.XCA = Number(node, "XCA");
                        info.XCB = Number(node, "XCB");
                        lstInfo.Add(info);
                    }
                }
            }
            SPDInfos = lstInfo;
        }

        private static string Text(XmlNode node, string name)
        {
            XmlNode n = node.SelectSingleNode(name);
            return n == null ? "" : n.InnerText;
        }

        private static int Number(XmlNode node, string name)
        {
            int val = 0;
            Int32.TryParse(Text(node, name), out val);
            return val;
        }
    }

    public static class SPDDumpFilePath
    {
        /// <summary>
        /// The dump file to read: the given one, or SPD_Dump.XML beside the library when none is
        /// given. False when that file does not exist.
        /// </summary>
        public static bool Get(string xml, out string path)
        {
            path = String.IsNullOrEmpty(xml)
                ? Path.Combine(Path.GetDirectoryName(typeof(SPDDumpFilePath).Assembly.Location), "SPD_Dump.XML")
                : xml;
            return File.Exists(path);
        }
    }
}
