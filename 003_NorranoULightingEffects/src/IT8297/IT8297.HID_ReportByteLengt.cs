/*
 * Byte lengths of a HID device's feature, input and output reports.
 */
using System;

namespace Norrano.ULightingEffects.IT8297
{
    [Serializable]
    public struct HID_ReportByteLengt
    {
        public ushort FeatureLength;
        public ushort InputReportLength;
        public ushort OutputReportLength;
    }
}
