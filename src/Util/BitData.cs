using System;
using System.Collections.Generic;
using System.Text;

namespace Util
{
    /// <summary>
    /// 使用Base64
    /// </summary>
    internal class BaseBitData
    {
        /// <summary>
        /// Bit i lives in byte i/8 at position i%8, least significant bit first.
        /// </summary>
        private readonly List<byte> _bytes = new List<byte>();

        public string BitString
        {
            get { return Convert.ToBase64String(_bytes.ToArray()); }
            set
            {
                _bytes.Clear();
                // Invalid Base64 is swallowed and leaves the data empty, so every bit reads as
                // unset; a null value throws here.
                if (value.Length > 0)
                {
                    try
                    {
                        _bytes.AddRange(Convert.FromBase64String(value));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public bool IsContainIndex(int inIndex)
        {
            int charIndex = inIndex/8;
            // Indices past the stored bytes read as unset rather than throwing.
            if (charIndex >= _bytes.Count)
                return false;
            int bit = 1 << (inIndex%8);
            return (_bytes[charIndex]&bit)>0;
        }

        public void SetIndex(int inIndex)
        {
            int charIndex = inIndex/8;
            // Grows with zero bytes so the text only ever lengthens; e.g. setting index 17 makes
            // three bytes.
            while (charIndex >= _bytes.Count)
                _bytes.Add((Byte)0);
            Byte bit = (Byte)( 1 << (inIndex%8));
            _bytes[charIndex] = (Byte)(_bytes[charIndex] | bit);
        }
    }

    /// <summary>
    /// 使用16進位制
    /// </summary>
    internal class BitData
    {
        private StringBuilder _bitString = new StringBuilder(string.Empty);

        public BitData()
        {
        }

        public BitData(string inBitString)
        {
            BitString = inBitString;
        }

        public string BitString
        {
            get { return _bitString.ToString(); }
            set { _bitString = new System.Text.StringBuilder(value); }
        }

        public bool IsContainIndex(int inIndex)
        {
            // Each hex character holds four bits; index 6 is bit 2 of character 1.
            int charIndex = inIndex/4;
            if (charIndex >= _bitString.Length)
                return false;
            int bit = 1 << (inIndex%4);
            // Throws if the stored text holds a non-hex character.
            int currentValue = Convert.ToInt32(_bitString[charIndex].ToString(), 16);
            return (bit & currentValue) > 0;
        }

        public void SetIndex(int inIndex)
        {
            int charIndex = inIndex/4;
            while (charIndex >= _bitString.Length)
                _bitString.Append('0');
            int bit = 1 << (inIndex%4);

            int currentValue = Convert.ToInt32(_bitString[charIndex].ToString(), 16);
            currentValue = currentValue| bit;
            // Values stay in 0 to 15, so ToString("X") is always a single uppercase digit.
            _bitString[charIndex] = currentValue.ToString("X")[0];
        }
    }
}
