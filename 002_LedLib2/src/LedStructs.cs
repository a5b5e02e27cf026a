/*
 * Plain data carriers: RamModuleInfo pairs a manufacturer and part number and is marked
 * serializable, while ScenesData bundles one scene's color, type, time, speed and brightness.
 */
using System;
using System.Drawing;

namespace LedLib2
{
    //-- RAM LED Control --//
    [Serializable]
    public struct RamModuleInfo
    {
        public string mManufacture;
        public string mPartNumber;

        public RamModuleInfo(string mf, string parNum)
        {
            this.mManufacture = mf;
            this.mPartNumber = parNum;
        }
    }

    public struct ScenesData
    {
        public Color sColor;
        public SceneType sType;
        /// <summary>
        /// A 16-bit unsigned value, so sTime ranges from 0 to 65535.
        /// </summary>
        public UInt16 sTime;
        public int iSpeed;
        public int iBrightenss;

        public ScenesData(Color _c, SceneType _sm, UInt16 _st, int _sp, int _bri)
        {
            sColor = _c;
            sType = _sm;
            sTime = _st;
            iSpeed = _sp;
            iBrightenss = _bri;
        }
    }
}
