/*
 * Holds one RAM module's manufacturer and part number. Clone returns a new instance with the same
 * two strings. Equals compares both fields case-insensitively in the invariant culture and returns
 * false at the first difference; other must not be null.
 */
using System.Globalization;


namespace Norrano.ULightingEffects.Devices
{
    public class UleRamModuleInformation
    {
        public UleRamModuleInformation(string mf, string parNum)
        {
            Manufacture = mf;
            PartNumber = parNum;
        }

        public string Manufacture { get; set; }

        public string PartNumber { get; set; }

        public object Clone()
        {
            return new UleRamModuleInformation(Manufacture, PartNumber);
        }

        public bool Equals(UleRamModuleInformation other)
        {
            bool result = false;

            // string.Compare treats two nulls as equal, so two modules with null in the same field
            // still match.
            if (string.Compare(Manufacture, other.Manufacture, true, CultureInfo.InvariantCulture) != 0)
            {
                return result;
            }

            if (string.Compare(PartNumber, other.PartNumber, true, CultureInfo.InvariantCulture) != 0)
            {
                return result;
            }

            result = true;

            return result;
        }
    }
}
