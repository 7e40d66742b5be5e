/*
 * Describes a stereoscopic 3D output option as a name with an integer mask and value. Two shared
 * instances exist: Default has mask 0 and value 0, and Anaglyph has mask 1 and value 1. Their
 * names are localized once, when the type is initialized.
 */
namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    ///<summary>S3D type of H264/WMV/MPEG-2</summary>
	public class S3DType
	{
        private string _name;
        private int _mask;
        private int _value;

        public S3DType(string name, int mask, int value)
        {
            // Rejects a null name with InvalidOperationException. An empty name is allowed, and
            // ToString then falls back to the type name.
            if (name == null) { throw new System.InvalidOperationException("name is null"); }

            this._name = name;
            this._mask = mask;
            this._value = value;
        }

        ///<summary>s3d disable </summary>
        public static S3DType Default
        {
            get { return _default; }
        }

        ///<summary>Anaglyph </summary>
        public static S3DType Anaglyph
        {
            get { return _anaglyph; }
        }
 

        public int Value
        {
            get { return this._value; }
        }

        public int Mask
        {
            get { return this._mask; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public override string ToString()
        {
            string name = this._name;
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            return base.ToString();
        }

        /// <summary>
        /// These static initializers run at type initialization, so the localized text is fetched
        /// once and then shared by every caller.
        /// </summary>
        private static S3DType _default = 
            new S3DType(Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.S3DType.None"), 0, 0);
        private static S3DType _anaglyph =
			new S3DType(Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat.S3DType.Anaglyph"), 1, 1);
    }
}
