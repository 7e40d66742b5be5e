using System;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// UI entity that contains S3DType
    /// </summary>
    public class S3DTypeUIEntity
    {
        #region Fields

        /// <summary>
        /// 3D type value
        /// </summary>
        private S3DType _S3DType;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the S3DTypeUIEntity class
        /// with S3DType to hold.
        /// </summary>
        /// <param name="type">type to hold</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown when type is null
        /// </exception>
        public S3DTypeUIEntity(S3DType type)
        {
            // Rejecting null here lets Name, ToString, Equals and GetHashCode use _S3DType without
            // checks.
            if (type == null)
            {
                throw new InvalidOperationException("type is null");
            }

            _S3DType = type;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets S3DType property
        /// </summary>
        public S3DType Type
        {
            get
            {
                return _S3DType;
            }
        }

        /// <summary>
        /// Gets name property
        /// </summary>
        public string Name
        {
            get
            {
                return _S3DType.Name;
            }
        }

        #endregion

        #region Function

        /// <summary>
        /// Gets preset name
        /// </summary>
        /// <returns>preset name</returns>
        public override string ToString()
        {
            string name = _S3DType.Name;
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            return base.ToString();
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object.</param>
        /// <returns>true if the specified System.Object is equal to the current System.Object;
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            S3DTypeUIEntity other = obj as S3DTypeUIEntity;
            if (other != null)
            {
                // Two entities are equal when their display strings match ignoring case, so
                // distinct S3DType objects with the same name compare equal. Unnamed types fall
                // back to the class name, so all unnamed entities of the same class are equal.
                return string.Equals(this.ToString(),
                    other.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            // Null and objects of any other type are never equal to this entity.
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function matching Equals.
        /// </summary>
        /// <returns>hash code of the name, ignoring case</returns>
        public override int GetHashCode()
        {
            // Hashes the same case-insensitive string that Equals compares, so entities that are
            // equal always share a hash code.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.ToString());
        }

        #endregion
    }
}
