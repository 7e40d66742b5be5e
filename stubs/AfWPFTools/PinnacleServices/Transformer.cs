// Stand-in for the NGStudio host: the transformer (renderer) service, its event arguments and the edition features.
using System;
using System.Collections.Generic;

namespace Braveren.PinnacleServices
{
	public interface IExportManagerState
	{
		void ResetState();
	}

	/// <summary>Renders a document into a file (the export engine).</summary>
	public interface ITransformerService
	{
		Guid TargetEngine { set; }

		Guid TargetType { get; set; }

		OperatorId CurrentTransformer { get; set; }

		ICollection<IOperatorTypeDescription> Transformers { get; }

		/// <summary>Editor descriptions of the transformers of the current TargetType (never null).</summary>
		IList<IOperatorEditorDescription> EditorDescriptions { get; }

		bool SetDocument(DocumentId id);

		object Get(Type serviceType);

		/// <summary>
		/// Starts rendering the document given to SetDocument into <paramref name="outputFilePath"/> on a background
		/// thread (false when it cannot start). Raises Update, then TransformationFinished; QueryLogin for the Web target.
		/// </summary>
		bool Transform(string outputFilePath);

		event EventHandler<TransformationFinishedEventArgs> TransformationFinished;

		event EventHandler<UpdateEventArgs> Update;

		event EventHandler<DisplayErrorEventArgs> DisplayError;

		event EventHandler<QueryLoginEventArgs> QueryLogin;

		event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;
	}

	public enum PixieFeatureenum
	{
		FEATURE_ID_NGS,
		CloudConnectorBraverenEditors,
		kExport_DVD,
		GF90,
		GF100,
		GF110
	}

	/// <summary>Edition (purchase) checks.</summary>
	public interface IPixieHandler
	{
		bool IsFeatureEnabled(PixieFeatureenum feature);
	}

	public interface IPixieHelper
	{
	}

	public class FeatureActivationEventArgs : EventArgs
	{
		public int FeatureId { get; set; }

		public bool Activated { get; set; }
	}

	/// <summary>A preview frame of the rendering.</summary>
	public class BitmapData
	{
		public BitmapData(int width, int height, byte[] pixels)
		{
			Width = width;
			Height = height;
			Pixels = pixels;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>Bgr32 pixels, top row first, Width * 4 bytes a row.</summary>
		public byte[] Pixels { get; private set; }
	}

	public class TransformationFinishedEventArgs : EventArgs
	{
		public TransformationFinishedEventArgs(bool isSucceed)
		{
			IsSucceed = isSucceed;
		}

		public bool IsSucceed { get; private set; }
	}

	public class QueryBitmapBufferEventArgs : EventArgs
	{
		public BitmapData BitmapData { get; set; }
	}

	public interface IUploadLogin
	{
		void UpdateProgress(int state, int progress, string url);
	}

	public enum UploadState
	{
		Uploading,
		Processing3D,
		Finished,
		Cancelled
	}

	/// <summary>Asks the UI for the upload details (StartUpload false) and starts the upload (StartUpload true).</summary>
	public class QueryLoginEventArgs : EventArgs
	{
		public bool StartUpload { get; set; }

		public bool Is3DFormat { get; set; }

		public object CustomData { get; set; }

		public string VideoFormat { get; set; }

		public string Video3DFormat { get; set; }

		public string VideoTitle { get; set; }

		public bool UserCancelled { get; set; }

		public string RenderedFilePath { get; set; }

		public IUploadLogin Login { get; set; }
	}

	/// <summary>Asks the UI to show a message box; the handler sets MBReturn.</summary>
	public class DisplayErrorEventArgs : EventArgs
	{
		public DisplayErrorEventArgs(string text, uint mbFlags)
		{
			Text = text;
			MBFlags = mbFlags;
		}

		public string Text { get; private set; }

		public uint MBFlags { get; private set; }

		public uint MBReturn { get; set; }
	}

	public class UpdateEventArgs : EventArgs
	{
		public enum UpdateEventArgsStage
		{
			UpdateEventStageBurningStarted,
			UploadLink,
			AschWaiting,
			AschFinalizing
		}

		public UpdateEventArgs(UpdateEventArgsStage stage, string text, uint permille, uint current, uint total, uint remaining, string link)
		{
			Stage = stage;
			Text = text;
			Permille = permille;
		}

		public UpdateEventArgsStage Stage { get; private set; }

		public string Text { get; private set; }

		/// <summary>Progress 0..1000.</summary>
		public uint Permille { get; private set; }

		public BitmapData BitmapData { get; set; }

		/// <summary>Set by a handler to stop the work.</summary>
		public bool CancelTransform { get; set; }
	}

	public class ExportEndedEventArgs : EventArgs
	{
		public ExportEndedEventArgs(bool succeed)
		{
			Succeed = succeed;
		}

		public bool Succeed { get; private set; }
	}
}
