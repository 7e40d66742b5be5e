// Stand-in for the NGStudio host: social video service access; signs in a local stand-in user and "uploads" by copying the file into a local folder.
using System;
using System.IO;
using System.Threading;

namespace GLSS
{
	public enum USS_RESPONSE
	{
		E_NOERROR
	}

	public enum USSUploadState
	{
		INIT_UPLOAD,
		UPLOADING,
		FINISH,
		CANCELLED,
		ERROR
	}

	/// <summary>Upload progress; progress is a percentage.</summary>
	public delegate void UploadCallBackDelegate(USSUploadState state, double progress);

	public class SocialServiceWrapper
	{
		private readonly int _serviceIndex;
		private UploadCallBackDelegate _callback;
		private string _watchUrl;
		private volatile bool _cancelled;

		public SocialServiceWrapper(int serviceIndex)
		{
			_serviceIndex = serviceIndex;
		}

		/// <summary>The local stand-in user is always signed in.</summary>
		public USS_RESPONSE checkAuthentication(IntPtr owner)
		{
			return USS_RESPONSE.E_NOERROR;
		}

		public string getServiceUserName()
		{
			return Environment.UserName;
		}

		/// <summary>The file URI of the uploaded copy.</summary>
		public string getWatchURL()
		{
			return _watchUrl;
		}

		public void registerCallback(UploadCallBackDelegate cb)
		{
			_callback = cb;
		}

		/// <summary>
		/// Copies the file on a background thread into the folder <paramref name="parentId"/> when it exists, else into
		/// %TEMP%\NGStudio-StandIn\Cloud\Service&lt;index&gt;, reporting the percentage of bytes copied. The copy is named after
		/// the title (made safe for a file name and unique in the folder, the file's extension kept); a text file of the same
		/// name beside it holds the description, privacy and tags.
		/// </summary>
		public void uploadVideo(string file, string title, string description, string privacy, string tag, string parentId)
		{
			_cancelled = false;
			string folder = !string.IsNullOrEmpty(parentId) && Directory.Exists(parentId) ? parentId
				: Braveren.AppFramework.StandIn.StandInCloudConnector.CloudFolder("Service" + _serviceIndex);
			string name = title ?? string.Empty, extension = Path.GetExtension(file);
			foreach (char invalid in Path.GetInvalidFileNameChars())
				name = name.Replace(invalid, '_');
			name = name.Trim().TrimEnd('.');
			if (name.Length == 0)
				name = Path.GetFileNameWithoutExtension(file);
			string stem = name;
			for (int n = 2; File.Exists(Path.Combine(folder, stem + extension)) || File.Exists(Path.Combine(folder, stem + ".txt")); n++)
				stem = name + " (" + n + ")";
			string details = "Description: " + description + Environment.NewLine + "Privacy: " + privacy + Environment.NewLine + "Tags: " + tag + Environment.NewLine;
			new Thread(() => Upload(file, Path.Combine(folder, stem + extension), Path.Combine(folder, stem + ".txt"), details)) { IsBackground = true }.Start();
		}

		private void Upload(string file, string target, string text, string details)
		{
			Report(USSUploadState.INIT_UPLOAD, 0);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				using (FileStream source = File.OpenRead(file))
				using (FileStream copy = File.Create(target))
				{
					byte[] buffer = new byte[1 << 20];
					long done = 0;
					int read;
					while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						if (_cancelled)
							break;
						copy.Write(buffer, 0, read);
						done += read;
						Report(USSUploadState.UPLOADING, 100.0 * done / source.Length);
					}
				}
				if (_cancelled)
				{
					File.Delete(target);
					Report(USSUploadState.CANCELLED, 0);
					return;
				}
				File.WriteAllText(text, details);
				_watchUrl = new Uri(target).AbsoluteUri;
				Report(USSUploadState.FINISH, 100);
			}
			catch (IOException)
			{
				Report(USSUploadState.ERROR, 0);
			}
			catch (UnauthorizedAccessException)
			{
				Report(USSUploadState.ERROR, 0);
			}
		}

		private void Report(USSUploadState state, double progress)
		{
			UploadCallBackDelegate callback = _callback;
			if (callback != null)
				callback(state, progress);
		}

		/// <summary>Signs out: a running upload stops.</summary>
		public void logout()
		{
			_cancelled = true;
		}

		/// <summary>Closes the service: a running upload stops.</summary>
		public void close()
		{
			_cancelled = true;
		}
	}
}
