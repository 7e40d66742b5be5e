// Stand-in for the NGStudio host: error reporting, edition features, developer tools and media import.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Braveren.PinnacleServices;

namespace Braveren.AppFramework.StandIn
{
	/// <summary>Shows errors in a WinForms message box (Mono has it), unless a test answers them through <see cref="Answer"/>.</summary>
	public class StandInErrorHandler : IErrorHandler
	{
		/// <summary>Answers a message (given its text) instead of the message box; null shows the message box.</summary>
		public Func<string, ErrorModalResponse> Answer { get; set; }

		public ErrorModalResponse ReportModalError(object owner, string source, string text, string caption,
			ErrorModalOptions options = ErrorModalOptions.OK, ErrorModalResponse defaultResponse = ErrorModalResponse.OK)
		{
			Func<string, ErrorModalResponse> answer = Answer;
			if (answer != null)
				return answer(text);
			MessageBoxButtons buttons;
			ErrorModalResponse[] responses;
			switch (options)
			{
				case ErrorModalOptions.OKCancel:
					buttons = MessageBoxButtons.OKCancel;
					responses = new[] { ErrorModalResponse.OK, ErrorModalResponse.Cancel };
					break;
				case ErrorModalOptions.YesNo:
					buttons = MessageBoxButtons.YesNo;
					responses = new[] { ErrorModalResponse.Yes, ErrorModalResponse.No };
					break;
				case ErrorModalOptions.YesNoCancel:
					buttons = MessageBoxButtons.YesNoCancel;
					responses = new[] { ErrorModalResponse.Yes, ErrorModalResponse.No, ErrorModalResponse.Cancel };
					break;
				default:
					buttons = MessageBoxButtons.OK;
					responses = new[] { ErrorModalResponse.OK };
					break;
			}
			MessageBoxDefaultButton[] defaults = { MessageBoxDefaultButton.Button1, MessageBoxDefaultButton.Button2, MessageBoxDefaultButton.Button3 };
			int index = Math.Max(0, Array.IndexOf(responses, defaultResponse));
			switch (MessageBox.Show(text, caption, buttons, MessageBoxIcon.None, defaults[index]))
			{
				case DialogResult.Yes:
					return ErrorModalResponse.Yes;
				case DialogResult.No:
					return ErrorModalResponse.No;
				case DialogResult.Cancel:
					return ErrorModalResponse.Cancel;
				default:
					return ErrorModalResponse.OK;
			}
		}
	}

	/// <summary>Edition features: none is enabled (a purchase check); only a test may enable one.</summary>
	public class StandInPixieHandler : IPixieHandler, IPixieHelper
	{
		private readonly HashSet<PixieFeatureenum> _enabled = new HashSet<PixieFeatureenum>();

		public bool IsFeatureEnabled(PixieFeatureenum feature)
		{
			lock (_enabled)
				return _enabled.Contains(feature);
		}

		/// <summary>For tests only.</summary>
		public void EnableFeature(PixieFeatureenum feature)
		{
			lock (_enabled)
				_enabled.Add(feature);
		}
	}

	public class StandInDeveloperTools : IDeveloperTools
	{
		/// <summary>The stand-in host runs as a release build.</summary>
		public bool Developermode
		{
			get { return false; }
		}
	}

	/// <summary>Records the imported files; the host's import job tracking (summary, progress) is not rebuilt.</summary>
	public class StandInMediaImportAccess : IMediaImportAccess
	{
		private readonly List<string> _importedFiles = new List<string>();
		private string _preparedFile;

		public IList<string> ImportedFiles
		{
			get { return _importedFiles; }
		}

		public void BeginJob(MediaImportJobSummary summary)
		{
		}

		public void PrepareFileImport(string path, MediaImportFileMetaData meta)
		{
			_preparedFile = path;
		}

		public void ReportProgress(long bytes)
		{
		}

		/// <summary>Imports the prepared file; throws MediaImportException when none is prepared.</summary>
		public void ImportFile(MediaImportFilePostMetaData meta)
		{
			if (_preparedFile == null)
				throw new MediaImportException();
			_importedFiles.Add(_preparedFile);
			_preparedFile = null;
		}

		public void EndJob()
		{
		}
	}
}
