/*
 * Internal exception that carries a message, an inner exception and the name of the field
 * involved.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    class ThrottlingIndexUnderConstructionException : System.Exception
    {
        #region Methods
        #region Constructors
        public ThrottlingIndexUnderConstructionException(string message, Exception innerException, string fieldName) : base(message, innerException)
        {
            this.FieldName = fieldName;
        }
        #endregion

        #endregion
        #region Properties
        #region Properties
        #region public Properties
        /// <summary>
        /// The setter is public, so unlike most sibling exceptions the field name can change after
        /// construction.
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }
        #endregion

        #endregion

        #endregion
    }
}
