using System;
using System.Drawing;
using System.Drawing.Imaging;
using stdole;   // stdole.dll, stdole.IPictureDisp
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.Shared
{
	/// <summary>
	/// This class converts a System.Drawing.Image to a stdole.IPictureDisp, so that it 
	/// can be assigned directly as a command button image, instead of using 
	/// an ImageList and specifying just an image index.
	/// The AxHost class contains a static conversion method.
	/// However, the AxHost constructor has protected access only, so will need to create and 
	/// inherit from it, though the AxHost will not be used and no methods will be called. 
	/// So, the constructor takes null as a parameter to avoid any problems. 
	/// </summary>
	public sealed class HHCImageToPictureConverter : AxHost
	{
		private HHCImageToPictureConverter() : base(null) {}

		/// <param name="image"> A System.Drawing.Image to be converted 
		/// to stdole.IPictureDisp so that it can be assigned directly as a 
		/// command button image. </param>
		static public IPictureDisp Convert( Image image )
		{
			return (IPictureDisp) GetIPictureDispFromPicture( image );
		}
	}
}
