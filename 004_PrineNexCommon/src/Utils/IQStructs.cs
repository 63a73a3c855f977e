#region using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace PrineNex.Common.Utils
{
	/// <summary>
	/// IQ-Currency class
	/// </summary>
	[Serializable]
	public class IQCurrency
	{
		private string _symbol;
		private double _value;

		/// <summary>
		/// Creats a new currency.
		/// </summary>
		/// <param name="value">The amount of the currency.</param>
		/// <param name="currencySymbol">The currency symbol. For example: "$", "€"  .</param>
		public IQCurrency(double value, string currencySymbol)
		{
			_symbol = currencySymbol;
			_value = value;
		}

		/// <summary>
		/// Gets the value of the currency.
		/// </summary>
		/// <value>The value.</value>
		public double Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Gets the symbol for the currency.
		/// </summary>
		/// <value>The symbol.</value>
		public string Symbol
		{
			get { return _symbol; }
		}

		/// <summary>
		/// Equality compares the amount and the symbol. GetHashCode uses both, so equal
		/// instances hash alike in a dictionary.
		/// </summary>
		public override bool Equals(object obj)
		{
			var currency = obj as IQCurrency;
			if (currency != null)
			{
				return Value.Equals(currency.Value) && string.Equals(Symbol, currency.Symbol);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode() ^ (Symbol != null ? Symbol.GetHashCode() : 0);
		}

		public override string ToString()
		{
			// "n" formats the amount with group separators and two decimals in the current
			// culture, for example "1,234.50 $".
			return string.Format("{0:n} {1}", Value, Symbol);
		}
	}

	/// <summary>
	/// IQ-File stuff.
	/// </summary>
	[Serializable]
	public class IQFile
	{
		private byte[] _data;
		private string _fileName;
		private string _fileExtension;

		/// <summary>
		/// Creates a new IQ-File instance.
		/// </summary>
		/// <param name="filenName">Name of the file n.</param>
		/// <param name="fileExtension">The file extension.</param>
		/// <param name="data">The binary file data.</param>
		public IQFile(string filenName, string fileExtension, byte[] data)
		{
			_data = data;
			_fileExtension = fileExtension;
			_fileName = filenName;
		}

		/// <summary>
		/// Gets the file data.
		/// </summary>
		/// <value>The data.</value>
		public byte[] Data
		{
			get { return _data; }
		}

		/// <summary>
		/// Gets the name of the file.
		/// </summary>
		/// <value>The name of the file.</value>
		public string FileName
		{
			get { return _fileName; }
		}

		/// <summary>
		/// Gets the file extension.
		/// </summary>
		/// <value>The file extension.</value>
		public string FileExtension
		{
			get { return _fileExtension; }
		}

		/// <summary>
		/// Opens the file.
		/// </summary>
		public void Open()
		{
			if (Data == null) return;

			string path = Path.GetTempPath();
			// GetTempPath already ends in a separator, so this gives a doubled one, which Windows
			// accepts.
			path = path + "\\" + FileName;

			try
			{
				// The file is overwritten each time. Any failure, including a missing program for
				// the type, is swallowed.
				FileStream fileStream = new FileStream(path, FileMode.Create);
				BinaryWriter binaryWriter = new BinaryWriter(fileStream);
				binaryWriter.Write(Data, 0, Data.Length);

				binaryWriter.Close();
				fileStream.Close();

				System.Diagnostics.Process.Start(path);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Represents a list of strings used by IQlib
	/// </summary>
	[Serializable]
	public class IQList : List<string>
	{
        public bool AllowAddNewItem { get; set; }

        public string SelectedItem { get; set; }

        public bool AllowEmtpySelection { get; set; }

	    public override string ToString()
	    {
	        return SelectedItem;
	    }

        public string GetListItemsText()
        {
            // At most four items are shown; more than four adds "; ..." to the end.
            string itemString = string.Join("; ", this.Take(4));

            if (this.Count > 4)
            {
                itemString += "; ...";
            }

            return itemString;
        }

        public int MoveUpItem(string item)
        {
            if(item == null)
            {
                return -1;
            }

            // Only the first match is moved when items repeat. An unknown item gives index -1,
            // which becomes -2 and so returns -1.
            int index = IndexOf(item);
            index--;
            if (index >= 0)
            {
                if (Contains(item))
                {
                    this.Remove(item);
                }
                this.Insert(index, item);
                return index;
            }

            return -1;
        }

        public int MoveDownItem(string item)
        {
            if (item == null)
            {
                return -1;
            }

            // An unknown item gives -1 and then 0, so Insert at 0 adds the item to the list
            // instead of returning -1.
            int index = IndexOf(item);
            index++;
            if (index < this.Count)
            {
                if (Contains(item))
                {
                    this.Remove(item);
                }
                this.Insert(index, item);
                return index;
            }

            return -1;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two lists are equal only when they share a non-null SelectedItem; their items are not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var list = obj as IQList;
            if (list != null)
            {
                if (this.SelectedItem == null)
                {
                    return false;
                }

                return this.SelectedItem.Equals(list.SelectedItem);
            }
            return false;
        }
	}
}
