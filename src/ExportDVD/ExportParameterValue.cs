using System;

namespace Braveren.NGStudio.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Pairs a display name with an integer value. Equality and hashing use only the value, so two
    /// instances with different names but the same value are equal.
    /// </summary>
    public class ExportParameterValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportParameterValue"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public ExportParameterValue(string name, int value)
        {
            _name = name;
            _value = value;
        }

        #region Properties

        private int _value;

        private string _name;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public int Value
        {
            get { return _value; }
        }

        #endregion

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current object.</param>
        /// <returns>
        ///   <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if( obj is ExportParameterValue )
            {
                ExportParameterValue value = (ExportParameterValue)obj;
                // Name is ignored here. This must stay in step with GetHashCode, which hashes only
                // Value.
                return value.Value == Value;
            }
            // Any other type, including null, falls to reference equality and so never matches.
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns> A <see cref="System.String"/> that represents this instance. </returns>
        public override string ToString()
        {
            // With a null or empty name, the type name is shown instead.
            if( !string.IsNullOrEmpty(Name) )
            {
                return Name;
            }
            return base.ToString();
        }
    }
}
