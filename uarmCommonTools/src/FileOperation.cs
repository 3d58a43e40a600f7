using System.IO;

namespace uarm.Common.Tools {
	/// <summary>
	/// Операции с файлами общего характера
	/// </summary>
	public class FileOperation {
		#region Операции с файлами

		// возвращает размер файла
		public static long getFileSize(string fileName) {
			// Any failure, including a name with no directory part, returns 0, the same as a
			// missing or empty file.
			try {
				DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(fileName));
				FileInfo[] fi = di.GetFiles(Path.GetFileName(fileName));

				if (fi.Length > 0)
					return fi[0].Length;
			} catch {
			}

			return 0;
        }
		#endregion
	}
}
