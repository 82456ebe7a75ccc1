using System;

namespace SolneVo.Core
{
	/// <summary>
	/// The system's special folders.
	/// </summary>
	public static class Paths
	{
		public static string ApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		public static string CommonApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		public static string LocalApplicationData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		public static string Desktop => Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		public static string MyDocuments => Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		public static string MyPictures => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
		public static string System => Environment.GetFolderPath(Environment.SpecialFolder.System);
		public static string SystemX86 => Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
		public static string ProgramFiles => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
		public static string ProgramFilesX86 => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
	}
}
