// Stand-in for the NGStudio host: modal error reporting declarations.
namespace Braveren.AppFramework
{
	public enum ErrorModalOptions
	{
		OK,
		OKCancel,
		OkCancel = OKCancel,
		YesNo,
		YesNoCancel
	}

	public enum ErrorModalResponse
	{
		OK,
		Cancel,
		Yes,
		No
	}

	public interface IErrorHandler
	{
		/// <summary>Shows a modal message; <paramref name="owner"/> is the owner window or null.</summary>
		ErrorModalResponse ReportModalError(object owner, string source, string text, string caption,
			ErrorModalOptions options = ErrorModalOptions.OK, ErrorModalResponse defaultResponse = ErrorModalResponse.OK);
	}

	/// <summary>Win32 MessageBox flag and result values.</summary>
	public static class ErrorHandlerConstants
	{
		public const uint MB_OKCANCEL = 0x1;
		public const uint MB_YESNOCANCEL = 0x3;
		public const uint MB_YESNO = 0x4;
		public const uint MB_ICONERROR = 0x10;
		public const uint MB_ICONWARNING = 0x30;
		public const uint MB_ICONINFORMATION = 0x40;
		public const uint IDOK = 1;
		public const uint IDCANCEL = 2;
		public const uint IDYES = 6;
		public const uint IDNO = 7;
	}
}
