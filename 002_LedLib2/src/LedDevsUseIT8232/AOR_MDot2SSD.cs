
/*
 * An IT8232 device at slave address 202, with its settings file name prefixed by the given path.
 */
namespace LedLib2.LedDevsUseIT8232
{
	internal class AOR_MDot2SSD : IT8232
	{
		public AOR_MDot2SSD(string _cur_path, PLATFORM _plat)
		{
			slaveAddr = 202;
			m_Platform = _plat;
			CurrentPath = _cur_path;
			spXml = spXml.Insert(0, _cur_path);
		}
	}
}
