using System;
using System.Collections.Generic;
namespace Agilent.SA.InstInterfaces
{
    #region Bebop data type
    /// <summary>
    /// Serializable List class to contain BebopVector List, for instance I/O list
    /// </summary>
	[Serializable]
	public class XRayBebopVectorList : List<IBebopVector>
	{
		const string BRACE_BEGIN_TEXT = "[";
		const string BRACE_END_TEXT = "]";

		/// <summary>
		/// Only the first element's VectorType is reported for the whole list: three ManagedVectors
		/// give "ManagedVector[3]", and an empty list gives "Empty".
		/// </summary>
		public override string ToString()
		{
			string desc = "Empty";
			if (Count > 0)
				desc = this[0].VectorType.ToString() + BRACE_BEGIN_TEXT + Count + BRACE_END_TEXT;
			return desc;
		}
	}

    /// <summary>
    /// XRay BebopVector class base, all bebop IO data type is derived from it.
    /// </summary>
    /// <typeparam name="T"></typeparam>
	[Serializable]
	public abstract class XrayBebopVectorBase<T> : IBebopVector where T : System.Collections.ICollection, System.Collections.IList
	{
        /// <summary>
        /// Data and Length are set only through the constructor, and derived constructors must set
        /// VectorType.
        /// </summary>
        const string BRACE_TEXT = "]";
        const string DATA_TEXT = ",Data:";
		const string LENGTH_TEXT = ",Length:";

        #region Public Properities
        #region IBebopVector Member
        /// <summary>
        /// BE internal use. Data field of Bebop data collection class
        /// </summary>
        [System.ComponentModel.Browsable(false)]
		public Array InnerData
		{
			// This is null when T is not an array type, because of the as-cast.
			get { return this.Data as Array; }
		}

        /// <summary>
        /// Bebop IO list type, such as CalibrationValues, LogMag, Phase, ManagedVector etc.
        /// </summary>
		[System.ComponentModel.Browsable(false)]
		public string VectorType
		{
			get;
			protected set;
		}
        #endregion

        /// <summary>
        /// generic data field, companion with Length.  (Length >= Data.Length)
        /// </summary>
		public T Data
		{
			get;
			private set;
		}

        /// <summary>
        /// actual data length in "Data" field
        /// </summary>
		public int Length
		{
			get;
			private set;
		}
        #endregion

        /// <summary>
        /// data is stored as given, not copied, and length is not checked against Data.Count.
        /// </summary>
        public XrayBebopVectorBase(T data, int length)
		{
			Data = data;
			Length = length;
		}

		public override string ToString()
		{
            string data_type = "null";
            if (Data != null)
            {
                data_type = Data.GetType().Name;
                // For an array, the type name is cut after "[" and the count appended. A float[10]
                // with Length 8 gives "ManagedVector,Data:Single[10],Length:8".
                data_type = data_type.Remove(data_type.IndexOf("[") + 1) + Data.Count + BRACE_TEXT;
            }
            return VectorType + DATA_TEXT + data_type + LENGTH_TEXT + Length;
		}
    }

    /// <summary>
    ///  Managed array data type, IO  type is "ManagedVector" 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class XrayManagedVector<T> : XrayBebopVectorBase<T> where T : System.Collections.ICollection, System.Collections.IList
    {
        const string DATA_START_INDEX_TEXT = ",DataStartIndex:";
        const string DATA_TYPE_TEXT = ",Type:";

        #region public Propertites
        /// <summary>
        /// In ProcessedData, DataStartIndex could be non-zero. 
        /// </summary>
        public int DataStartIndex
        {
            get;
            private set;
        }
        
        /// <summary>
        /// type of row data inside Data array, such as real / imag
        /// </summary>
        public string Type
        {
            get;
            private set;
        }
        #endregion

        public XrayManagedVector(T data, int length, int dataStartIndex, string type)
        : base(data, length)
        {
            DataStartIndex = dataStartIndex;
            Type = type;
            // XRayBebopVectorList.ToString shows this label.
            VectorType = "ManagedVector";
        }

        public override string ToString()
        {
            return base.ToString() + DATA_START_INDEX_TEXT + DataStartIndex + DATA_TYPE_TEXT + Type;
        }
    }

    /// <summary>
    ///  Managed bit array data type, IO  type is "ManagedBitVector" 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class XrayManagedBitVector<T> : XrayBebopVectorBase<T> where T : System.Collections.ICollection, System.Collections.IList
    {
        const string CODE_WORD_LENGTH_TEXT = ",CodeWordLength:";

        /// <summary>
        /// Length of a codeword. If it is 64 then the Data contains 64 bits
        /// </summary>
        public int CodeWordLength
        {
            get;
            private set;
        }

        /// <summary>
        /// codeWordLength may be 0 or negative; the ADH writer treats such values as 1.
        /// </summary>
        public XrayManagedBitVector(T data, int length, int codeWordLength)
        : base(data, length)
        {
            CodeWordLength = codeWordLength;
            VectorType = "ManagedBitVector";
        }

        public override string ToString()
        {
            return base.ToString() + CODE_WORD_LENGTH_TEXT + CodeWordLength;
        }
    }

    /// <summary>
    ///  Managed 2D array data type, IO  type is "Managed2DVector" 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class XrayManaged2DVector<T> : XrayBebopVectorBase<T> where T : System.Collections.ICollection, System.Collections.IList
    {
        const string COLS_TEXT = ",Cols:";
        const string DATA_START_INDEX_TEXT = ",DataStartIndex:";
        const string ROWS_TEXT = ",Rows:";
        const string TYPE_TEXT = ",Text:";

        #region public Properities
        /// <summary>
        /// column size of 2D data
        /// </summary>
        public int Cols
        {
            get;
            private set;
        }

        /// <summary>
        /// In ProcessedData, DataStartIndex could be non-zero. 
        /// </summary>
        public int DataStartIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// row size of 2D data
        /// </summary>
        public int Rows
        {
            get;
            private set;
        }

        /// <summary>
        /// type of row data inside Data array, such as real / imag
        /// </summary>
        public string Type
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// rows comes after dataStartIndex, not after cols, so positional callers must keep this
        /// order.
        /// </summary>
        public XrayManaged2DVector(T data, int length, int cols, int dataStartIndex, int rows, string type)
            : base(data, length)
        {
            Cols = cols;
            DataStartIndex = dataStartIndex;
            Rows = rows;
            Type = type;
            VectorType = "Managed2DVector";
        }

        public override string ToString()
        {
            return base.ToString() + COLS_TEXT + Cols
                + DATA_START_INDEX_TEXT + DataStartIndex
                + ROWS_TEXT + Rows + TYPE_TEXT + Type;
        }
    }
    #endregion

}
