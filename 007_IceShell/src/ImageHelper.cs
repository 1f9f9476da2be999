using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using Ice.Lib;
using static Ice.Lib.FileStore;
using Microsoft.Win32;

namespace IceShell
{
	/// <summary>
	/// Loads and stores images in the file store. Guid.Empty stands for no image.
	/// </summary>
	public class ImageHelper
	{
		private IFileStore fileStore;

		/// <summary>
		/// initializes the FileStore reference
		/// </summary>
		/// <param name="fs">FileStore reference</param>
		public ImageHelper(IFileStore fs)
		{
			fileStore = fs;
		}

		/// <summary>
		/// Reading image from filestore. 
		/// </summary>
		public System.Windows.Media.Imaging.BitmapSource ReadImage(Guid appLogoID)
		{
			byte[] iba = null;
			System.Windows.Media.Imaging.BitmapSource bmp = null;
			ReadImageBytes(appLogoID, out iba, out bmp);

			return bmp;
		}

		/// <summary>
		/// Reading image from filestore. 
		/// </summary>
		public byte[] ReadBytes(Guid appLogoID)
		{
			byte[] iba = null;
			System.Windows.Media.Imaging.BitmapSource bmp = null;
			ReadImageBytes(appLogoID, out iba, out bmp);

			return iba;
		}

		/// <summary>
		/// Saving image to filestore returning image filestore id and the image array. 
		/// </summary>
		public Guid CreateImage(string fileName, string companyID, string tenantID, out byte[] imageArr)
		{
			System.Windows.Media.Imaging.BitmapSource bmp = null;
			return CreateImageFromFilePath(fileName, companyID, tenantID, out imageArr, out bmp);
		}

		public Guid CreateImage(string fileName, string companyID, string tenantID, out System.Windows.Media.Imaging.BitmapSource image)
		{
			byte[] imageArr;
			return CreateImageFromFilePath(fileName, companyID, tenantID, out imageArr, out image);
		}

		/// <summary>
		/// Prompts user to select an image file
		/// </summary>
		public static string BrowseForImage(string currentPath)
		{
			string selectedImagePath = null;

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "";

			// Joins every GDI+ encoder's extensions with ';'. Encoders "*.A" and "*.B" give "Image
			// files(*.A;*.B)|*.A;*.B".
			ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			string delimiter = string.Empty;
			string allExtensions = "";
			foreach (ImageCodecInfo codec in codecs)
			{
				allExtensions = allExtensions + delimiter + codec.FilenameExtension;
				delimiter = ";";
			}
			dlg.Filter = "Image files(" + allExtensions + ")|" + allExtensions;

			if (!String.IsNullOrWhiteSpace(currentPath))
			{
				dlg.FileName = currentPath.Trim();
				// Strips the file name to open in its folder: "C:\img\logo.png" gives "C:\img\".
				dlg.InitialDirectory = dlg.FileName.Replace(dlg.SafeFileName, "");
			}

			// Show open file dialog box
			dlg.CheckFileExists = false;
			dlg.CheckPathExists = false;
			dlg.Multiselect = false;
			dlg.RestoreDirectory = true;
			dlg.ValidateNames = false;
			bool? result = dlg.ShowDialog();

			// Process open file dialog box results 
			if (result == true)
			{
				selectedImagePath = dlg.FileName.Trim();
			}

			return selectedImagePath;
		}

		/// <summary>
		/// Saving image, returning the image filestore id, image array and the image itself. 
		/// </summary>
		internal Guid CreateImageFromFilePath(string fileName, string companyID, string tenantID, out byte[] imageArr, out System.Windows.Media.Imaging.BitmapSource image, bool throwOnError = true)
		{
			Guid guid = Guid.Empty;
			imageArr = null;
			image = null;

			// Nothing is stored for a missing file. Both outputs stay null.
			if (!File.Exists(fileName))
			{
				return guid;
			}
			imageArr = File.ReadAllBytes(fileName);
			// Conversion happens before Create, so an unreadable image fails before anything is
			// written to the store.
			image = UIHelper.ConvertByteArrToBitmapSource(imageArr);

			guid = fileStore.Create(imageArr, Path.GetFileName(fileName), companyID, tenantID, "");

			return guid;

		}

		/// <summary>
		/// Reading the image 
		/// </summary>
		internal void ReadImageBytes(Guid imageGuid, out byte[] imageArray, out System.Windows.Media.Imaging.BitmapSource imageSource)
		{
			imageArray = null;
			imageSource = null;
			// An empty id is treated as no image, so the store is not called.
			if (imageGuid == Guid.Empty) { return; }

			try
			{
				var imageFile = fileStore.ReadBytes(imageGuid);
				if (imageFile != null)
				{
					imageSource = UIHelper.ConvertByteArrToBitmapSource(imageFile.File);
					// Set after conversion, so a failed conversion leaves both outputs null. The
					// error is only traced.
					imageArray = imageFile.File;
				}
			}
			catch (Exception ex)
			{
				TraceProvider.TraceCatchException(ex);
			}
		}
	}
}
