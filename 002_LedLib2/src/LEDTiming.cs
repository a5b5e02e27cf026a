/*
 * Holds the timing tables for each LED effect and can overwrite them from an XML file. Each table
 * is a public static array that starts with built-in values. Callers set the file path with
 * SetSpXmlPath and then call LoadSpeedValFromXml, which reads the `sp` elements under several
 * effect sections and copies their integer wtBase attributes, row by row, into the matching table.
 * The tables are shared global state: a load changes them in place for every reader, and rows the
 * file does not supply keep whatever they held before. A static flag records a completed load, so
 * later calls skip the file unless a reload is requested.
 */
using System;
using System.IO;
using System.Xml;

namespace LedLib2
{
    /// <summary>
    /// Every member shown is static, so an instance of this class carries no state of its own.
    /// </summary>
    public class LEDTiming
    {
        /// <summary>
        /// Returned on success, and also when the load is skipped because an earlier load already
        /// completed.
        /// </summary>
        internal const uint ERROR_SUCCESS = 0x00;
        /// <summary>
        /// The only failure code LoadSpeedValFromXml returns. It is the same for an unset path, a
        /// missing file or an exception during parsing, so only the log tells these cases apart.
        /// </summary>
        internal const uint ERROR_INVALID_OPERATION = 0x10DD;

    #region Default speed tables
        /// <summary>
        /// Set to true only after every section of a load has finished without an exception.
        /// Nothing here ever sets it back to false, so a later reload that fails leaves it true,
        /// and changing the path with SetSpXmlPath does not clear it either.
        /// </summary>
        public static bool bSpXmlLoaded
        {
            get;
            private set;
        }
        /// <summary>
        /// Full path of the speed XML file. It stays empty until SetSpXmlPath is called, and an
        /// empty or null value makes every load fail before the file is touched.
        /// </summary>
        private static string spXml = "";

        /// <summary>
        /// Each row has two columns, filled from the wtBase0 and wtBase1 attributes of the
        /// Breathing section. Like every table here it has ten rows, and a load writes rows from
        /// index 0 upward in document order.
        /// </summary>
        public static int[,] PluseTiming = new int[10,2]
        {
            {1600, 1600}, {1400, 1400}, {1200, 1200}, {1000, 1000}, {900, 900}, {800, 800}, {700, 700}, {600, 600}, {500, 500}, {400, 400}
        };

        /// <summary>
        /// Each row has three columns, filled from wtBase0, wtBase1 and wtBase2 of the Flash
        /// section. In the built-in rows 6 to 9 the columns keep a 1 : 1.5 : 4 ratio; for example,
        /// 90 gives 135 and 360.
        /// </summary>
        public static int[,] FlashTiming = new int[10,3]
        {
            { 100, 200, 2400 }, { 100, 200, 2200 }, { 100, 200, 2000 }, { 100, 200, 1800 }, { 100, 200, 1600 }, { 100, 200, 1400 },
            { 90, 135, 360 }, { 80, 120, 320 }, { 70, 105, 280 }, { 60, 90, 240 }
        };

        /// <summary>
        /// Same layout as FlashTiming, but filled from the DFlash section. Its built-in first six
        /// rows are 200 higher in the third column than FlashTiming's, e.g. 2600 against 2400.
        /// </summary>
        public static int[,] DFlashTiming = new int[10, 3]
        {
            { 100, 200, 2600 }, { 100, 200, 2400 }, { 100, 200, 2200 }, { 100, 200, 2000 }, { 100, 200, 1800 }, { 100, 200, 1600 },
            { 90, 135, 360 }, { 80, 120, 320 }, { 70, 105, 280 }, { 60, 90, 240 }
        };

        /// <summary>
        /// One value per row, filled from wtBase0 of the Cycle section. The built-in values fall
        /// from 2400 down to 100.
        /// </summary>
        public static int[] CycleTiming = new int[10]{ 2400, 1100, 1000, 900, 800, 700, 400, 300, 200, 100 };

        /// <summary>
        /// One value per row, filled from wtBase0 of the Wave section.
        /// </summary>
        public static int[] WaveTiming = new int[10] { 300, 250, 205, 165, 130, 100, 75, 55, 40, 30 };

        /// <summary>
        /// One value per row, filled from wtBase0 of the StarSlide section.
        /// </summary>
        public static int[] StarSlideTiming = new int[10]{ 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };

        /// <summary>
        /// Two columns per row, filled from wtBase0 and wtBase1 of the Meteor section.
        /// </summary>
        public static int[,] MeteorTiming = new int[10, 2]
        {
            { 280, 1 },{ 260, 1 },{ 240, 1 },{ 220, 2 },{ 200, 3 },{ 180, 4 },{ 35, 6 },{ 20, 8 },{ 15, 10 },{ 10, 11 }
        };

        /// <summary>
        /// ShakingTiming, RecoverTiming and ColorStackTiming start with the same values as
        /// StarSlideTiming, but each is a separate array, so loading one section never changes the
        /// others.
        /// </summary>
        public static int[] ShakingTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };

        public static int[] ExplodeTiming = new int[10] { 1800, 1600, 1400, 1200, 1000, 800, 700, 600, 500, 400 };

        public static int[] RecoverTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };

        /// <summary>
        /// Two columns per row, filled from wtBase0 and wtBase1 of the DoubleMeteor section.
        /// </summary>
        public static int[,] DoubleMeteorTiming = new int[10, 2]
        {
            { 150, 2 }, { 130, 2 }, { 110, 3 }, { 90, 3 }, { 70, 3 }, { 50, 4 }, {35, 10 }, { 20, 10 }, { 15, 10 }, { 10, 11 }
        };

        public static int[] ColorStackTiming = new int[10] { 230, 185, 145, 110, 80, 55, 35, 20, 15, 10 };

        /// <summary>
        /// One value per row, filled from wtBase0 of the ColorRain section.
        /// </summary>
        public static int[] ColorRainTiming = new int[10] { 140, 125, 110, 95, 80, 70, 60, 50, 40, 30 };

        /// <summary>
        /// DDR_PluseTiming, DDR_FlashTiming and DDR_DFlashTiming are filled from the fixed IT8295
        /// element, whatever szMcuType is passed. They start with the same values as the base
        /// tables but are separate arrays.
        /// </summary>
        public static int[,] DDR_PluseTiming = new int[10, 2]
        {
            {1600, 1600}, {1400, 1400}, {1200, 1200}, {1000, 1000}, {900, 900}, {800, 800}, {700, 700}, {600, 600}, {500, 500}, {400, 400}
        };

        public static int[,] DDR_FlashTiming = new int[10, 3]
        {
            { 100, 200, 2400 }, { 100, 200, 2200 }, { 100, 200, 2000 }, { 100, 200, 1800 }, { 100, 200, 1600 }, { 100, 200, 1400 },
            { 90, 135, 360 }, { 80, 120, 320 }, { 70, 105, 280 }, { 60, 90, 240 }
        };

        public static int[,] DDR_DFlashTiming = new int[10, 3]
        {
            { 100, 200, 2600 }, { 100, 200, 2400 }, { 100, 200, 2200 }, { 100, 200, 2000 }, { 100, 200, 1800 }, { 100, 200, 1600 },
            { 90, 135, 360 }, { 80, 120, 320 }, { 70, 105, 280 }, { 60, 90, 240 }
        };

        public static int[] DDR_CycleTiming = new int[10] { 2400, 1100, 1000, 900, 800, 700, 400, 300, 200, 100 };

        /// <summary>
        /// Three columns per row, filled from wtBase0 to wtBase2 of the Meteor section under the
        /// DDR_IT8295 element.
        /// </summary>
        public static int[,] DDR_MeteorTiming = new int[10, 3]
        {
            { 1600, 200,300 },
            { 1400, 200, 300 },
            { 1000, 175, 175 },
            { 800, 150, 150 },
            { 200, 50, 50 },
            { 100, 25, 25 },
            { 400, 100, 75 },
            { 200, 50, 50 },
            { 100, 25, 25 },
            { 50, 10, 10 }
        };

        /// <summary>
        /// In the built-in rows the second and third columns add up to the first, e.g. 100 + 1500 =
        /// 1600 and 50 + 50 = 100. The file values are copied as they are, without checking this.
        /// </summary>
        public static int[,] DDR_WaveTiming = new int[10, 3]
        {
            { 1600, 100, 1500 },
            { 1400, 100, 1300 },
            { 1200, 100, 1100 },
            { 1000, 100, 900 },
            { 800, 100, 700 },
            { 600, 100, 500 },
            { 400, 100, 300 },
            { 200, 50, 150 },
            { 100, 50, 50 },
            { 50, 10, 40 }
        };

        /// <summary>
        /// Three columns per row, filled from the Ripple section under DDR_IT8295. The built-in
        /// rows have equal first and second columns.
        /// </summary>
        public static int[,] DDR_RippleTiming = new int[10, 3]
        {
            { 250, 250, 3000 }, { 220, 220, 2600 }, { 200, 200, 2200 }, { 175, 175, 2000 }, { 175, 175, 1600 }, 
            { 150, 150, 1400 }, { 125, 125, 1250 }, { 100, 100, 1000 }, {  75,  75,  800 }, {  50,  50,  600 }
        };

        /// <summary>
        /// The SSD_ tables are filled from the fixed MDot2_PCIe_SSD_IT8232 element. Unlike
        /// PluseTiming, this table has a third column, read from wtBase2.
        /// </summary>
        public static int[,] SSD_PluseTiming = new int[10, 3]
        {
            {1600, 1600, 100}, {1400, 1400, 100}, {1200, 1200, 100}, {1000, 1000, 100}, {900, 900, 100}, {800, 800, 100}, {700, 700, 100}, {600, 600, 100}, {500, 500, 100}, {400, 400, 100}
        };

        public static int[,] SSD_FlashTiming = new int[10, 3]
        {
            { 100, 100, 2400 }, { 100, 100, 2200 }, { 100, 100, 2000 }, { 100, 100, 1800 }, { 100, 100, 1600 }, { 100, 100, 1400 },
            { 100, 100, 1200 }, { 100, 100, 1000 }, { 100, 100, 800 }, { 100, 100, 600 }
        };

        public static int[,] SSD_DFlashTiming = new int[10, 3]
        {
            { 100, 100, 2600 }, { 100, 100, 2400 }, { 100, 100, 2200 }, { 100, 100, 2000 }, { 100, 100, 1800 }, { 100, 100, 1600 },
            { 100, 100, 1400 }, { 100, 100, 1200 }, { 100, 100, 1000 }, { 100, 100, 800 }
        };

        /// <summary>
        /// Unlike the single-column CycleTiming, this table has two columns. In the built-in rows
        /// the second column is 200 less than the first, e.g. 2400 and 2200.
        /// </summary>
        public static int[,] SSD_CycleTiming = new int[10, 2] 
        {
            {2400, 2200}, {1100, 900}, {1000, 800}, {900, 700}, {800, 600}, {700, 500}, {600, 400}, {500, 300}, {400, 200}, {300, 100}
        };

        /// <summary>
        /// Starts with the same values as DDR_WaveTiming, but is a separate array filled from the
        /// SSD Wave section.
        /// </summary>
        public static int[,] SSD_WaveTiming = new int[10, 3]
        {
            { 1600, 100, 1500 },
            { 1400, 100, 1300 },
            { 1200, 100, 1100 },
            { 1000, 100, 900 },
            { 800, 100, 700 },
            { 600, 100, 500 },
            { 400, 100, 300 },
            { 200, 50, 150 },
            { 100, 50, 50 },
            { 50, 10, 40 }
        };
        #endregion 

        /// <summary>
        /// Only stores the path: it neither checks the file nor clears bSpXmlLoaded. After
        /// switching to another file, the next LoadSpeedValFromXml call must pass bReload = true,
        /// or it returns success without reading the new file.
        /// </summary>
        public static void SetSpXmlPath (string xmlFullPath)
        {
            spXml = xmlFullPath;
        }

        /// <summary>
        /// Reports problems through its return value rather than by throwing. szMcuType names the
        /// direct child of the html root whose sections fill the base tables. The IT8295,
        /// DDR_IT8295 and MDot2_PCIe_SSD_IT8232 sections are read on every load that reaches the
        /// parsing step.
        /// </summary>
        public static uint LoadSpeedValFromXml(string szMcuType, bool bReload = false)
        {
            // Stays 0, i.e. ERROR_SUCCESS, unless the catch block runs.
            uint uiRet = 0;
            int cnt;
            XmlDocument doc = new XmlDocument();

            // The path checks come before the loaded-flag test. So even after a successful load,
            // clearing the path or removing the file makes later calls report failure.
            if (spXml == "" || spXml == null)
            {
                LogFile.wrLog("[warr_72]: Invalid sp.xml path.", true);
                return ERROR_INVALID_OPERATION;
            }

            if (false == File.Exists(spXml))
            {
                LogFile.wrLog("[warr_73]: sp.xml is not found.", true);
                return ERROR_INVALID_OPERATION;
            }

            // This skip ignores szMcuType. A call for another MCU type after a completed load
            // returns success and leaves the tables holding the earlier type's values, unless
            // bReload is true.
            if (false == bReload && true == bSpXmlLoaded)
                return ERROR_SUCCESS;


            try
            {
                // A malformed file throws here, before any table has been written, so the tables
                // stay as they were.
                doc.Load(spXml);
                XmlNodeList list; 

                #region Load speed value.
                // The XPath runs from the document node, so the root element must be named html
                // and the MCU element must be its direct child. An empty node list leaves
                // PluseTiming unchanged.
                list = doc.SelectNodes(string.Format("html/{0}/Breathing/sp", szMcuType));
                // cnt is the next row to write. It restarts at 0 for each section, so every
                // section overwrites its table from the top.
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0;
                    // If the attribute is missing, the indexer returns null and .Value throws.
                    // That ends the whole load in the catch block, with earlier sections already
                    // written and bSpXmlLoaded unchanged.
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);

                    // A row that does not parse is skipped without advancing cnt, so later rows
                    // move up. If only the third of ten sp nodes is bad, rows 0 to 8 take the nine
                    // good nodes and row 9 keeps its old value.
                    if (false == StrToIntW0 || false == StrToIntW1)
                        continue;

                    // Rows are written straight into the shared array, so any reader sees each new
                    // row as soon as it is stored, before the load has finished.
                    PluseTiming[cnt, 0] = nw0;
                    PluseTiming[cnt, 1] = nw1;

                    // After ten stored rows cnt is 10, so an eleventh valid sp throws
                    // IndexOutOfRangeException on its first write. The catch block then reports
                    // failure.
                    cnt++;
                }

                // A Flash row is taken only if all three attributes parse; one bad value skips the
                // whole row.
                list = doc.SelectNodes(string.Format("html/{0}/Flash/sp",szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;                 
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;
                    
                    FlashTiming[cnt, 0] = nw0;
                    FlashTiming[cnt, 1] = nw1;
                    FlashTiming[cnt, 2] = nw2;

                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/DFlash/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    DFlashTiming[cnt, 0] = nw0;
                    DFlashTiming[cnt, 1] = nw1;
                    DFlashTiming[cnt, 2] = nw2;

                    cnt++;
                }

                // Only wtBase0 is read here; any other attributes on these sp nodes are ignored.
                list = doc.SelectNodes(string.Format("html/{0}/Cycle/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);

                    if (false == StrToIntW)
                        continue;

                    CycleTiming[cnt] = nw;

                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/Wave/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    WaveTiming[cnt] = nw;

                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/StarSlide/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    StarSlideTiming[cnt] = nw;

                    cnt++;
                }

                // Same two-column handling as Breathing, writing into MeteorTiming.
                list = doc.SelectNodes(string.Format("html/{0}/Meteor/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);

                    if (false == StrToIntW0 || false == StrToIntW1)
                        continue;

                    MeteorTiming[cnt, 0] = nw0;
                    MeteorTiming[cnt, 1] = nw1;

                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/Shaking/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    ShakingTiming[cnt] = nw;

                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/Explode/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    ExplodeTiming[cnt] = nw;
                    cnt++;
                }

                // XPath matches element names case-sensitively, so the file must spell this
                // section exactly REcover for it to be read.
                list = doc.SelectNodes(string.Format("html/{0}/REcover/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    RecoverTiming[cnt] = nw;
                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/DoubleMeteor/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);

                    if (false == StrToIntW0 || false == StrToIntW1)
                        continue;

                    DoubleMeteorTiming[cnt, 0] = nw0;
                    DoubleMeteorTiming[cnt, 1] = nw1;
                    
                    cnt++;
                }

                // This section sits one level deeper, under a Color element, unlike the ColorRain
                // section that follows.
                list = doc.SelectNodes(string.Format("html/{0}/Color/Stack/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    ColorStackTiming[cnt] = nw;
                    cnt++;
                }

                list = doc.SelectNodes(string.Format("html/{0}/ColorRain/sp", szMcuType));
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);
                    if (false == StrToIntW)
                        continue;

                    ColorRainTiming[cnt] = nw;
                    cnt++;
                }
                #endregion


                #region Load speed value from IT8295.
                // From here on the paths are fixed strings. If the file has no IT8295 element,
                // these queries return empty lists and the tables keep their values.
                list = doc.SelectNodes("html/IT8295/Breathing/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);

                    if (false == StrToIntW0 || false == StrToIntW1)
                        continue;

                    DDR_PluseTiming[cnt, 0] = nw0;
                    DDR_PluseTiming[cnt, 1] = nw1;

                    cnt++;
                }

                // Fills DDR_FlashTiming the same way the Flash section above fills FlashTiming.
                list = doc.SelectNodes("html/IT8295/Flash/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;
                    
                    DDR_FlashTiming[cnt, 0] = nw0;
                    DDR_FlashTiming[cnt, 1] = nw1;
                    DDR_FlashTiming[cnt, 2] = nw2;

                    cnt++;
                }

                list = doc.SelectNodes("html/IT8295/DFlash/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    DDR_DFlashTiming[cnt, 0] = nw0;
                    DDR_DFlashTiming[cnt, 1] = nw1;
                    DDR_DFlashTiming[cnt, 2] = nw2;

                    cnt++;
                }

                list = doc.SelectNodes("html/IT8295/Cycle/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw = 0;
                    string sw = node.Attributes["wtBase0"].Value;

                    bool StrToIntW = int.TryParse(sw, out nw);

                    if (false == StrToIntW)
                        continue;

                    CycleTiming[cnt] = nw;

                    cnt++;
                }

                // These sections come from the DDR_IT8295 element, a different element from the
                // IT8295 one queried just above. Each fills a three-column table.
                list = doc.SelectNodes("html/DDR_IT8295/Meteor/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    DDR_MeteorTiming[cnt, 0] = nw0;
                    DDR_MeteorTiming[cnt, 1] = nw1;
                    DDR_MeteorTiming[cnt, 2] = nw2;

                    cnt++;
                }

                list = doc.SelectNodes("html/DDR_IT8295/Wave/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    DDR_WaveTiming[cnt, 0] = nw0;
                    DDR_WaveTiming[cnt, 1] = nw1;
                    DDR_WaveTiming[cnt, 2] = nw2;

                    cnt++;
                }

                // Fills DDR_RippleTiming with three columns per row; all three attributes must
                // parse for a row to be stored.
                list = doc.SelectNodes("html/DDR_IT8295/Ripple/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    DDR_RippleTiming[cnt, 0] = nw0;
                    DDR_RippleTiming[cnt, 1] = nw1;
                    DDR_RippleTiming[cnt, 2] = nw2;

                    cnt++;
                }
                #endregion

                #region Load speed value for MDot2_PCIe_SSD_IT8232.
                // Unlike the base Breathing section, each sp here needs all three attributes,
                // matching the three columns of SSD_PluseTiming.
                list = doc.SelectNodes("html/MDot2_PCIe_SSD_IT8232/Breathing/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    SSD_PluseTiming[cnt, 0] = nw0;
                    SSD_PluseTiming[cnt, 1] = nw1;
                    SSD_PluseTiming[cnt, 2] = nw2;

                    cnt++;
                }

                list = doc.SelectNodes("html/MDot2_PCIe_SSD_IT8232/Flash/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    SSD_FlashTiming[cnt, 0] = nw0;
                    SSD_FlashTiming[cnt, 1] = nw1;
                    SSD_FlashTiming[cnt, 2] = nw2;

                    cnt++;
                }

                list = doc.SelectNodes("html/MDot2_PCIe_SSD_IT8232/DFlash/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0, nw2 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;
                    string sw2 = node.Attributes["wtBase2"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);
                    bool StrToIntW2 = int.TryParse(sw2, out nw2);

                    if (false == StrToIntW0 || false == StrToIntW1 || false == StrToIntW2)
                        continue;

                    SSD_DFlashTiming[cnt, 0] = nw0;
                    SSD_DFlashTiming[cnt, 1] = nw1;
                    SSD_DFlashTiming[cnt, 2] = nw2;

                    cnt++;
                }

                // Two attributes per row here, matching the two columns of SSD_CycleTiming.
                list = doc.SelectNodes("html/MDot2_PCIe_SSD_IT8232/Cycle/sp");
                cnt = 0;
                foreach (XmlNode node in list)
                {
                    int nw0 = 0, nw1 = 0;
                    string sw0 = node.Attributes["wtBase0"].Value;
                    string sw1 = node.Attributes["wtBase1"].Value;

                    bool StrToIntW0 = int.TryParse(sw0, out nw0);
                    bool StrToIntW1 = int.TryParse(sw1, out nw1);

                    if (false == StrToIntW0 || false == StrToIntW1)
                        continue;

                    SSD_CycleTiming[cnt, 0] = nw0;
                    SSD_CycleTiming[cnt, 1] = nw1;

                    cnt++;
                }
                #endregion

                // Reached only when every section has finished. If a load throws partway, the rows
                // it already wrote stay in the tables even though this flag is not set.
                bSpXmlLoaded = true;
            }
            catch (Exception ex)
            {
                // Any exception from loading the file or reading any section ends up here, after
                // whatever rows were already stored, and turns the result into the failure code.
                LogFile.wrLog("[ex129]: LEDTiming.LoadSpeedVal(), " + ex.Message, true);
                uiRet = ERROR_INVALID_OPERATION;
            }

            // 0 after a completed load, or ERROR_INVALID_OPERATION if the catch block ran.
            return uiRet;
        }
    }
}
