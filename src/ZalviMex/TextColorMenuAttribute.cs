using System;

namespace ZalviMex
{
    /// <summary>
    /// Marks an int field as an index into ColorSetting's text colours, so the editor can offer
    /// the colours as a menu. It changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TextColorMenuAttribute : Attribute
    {
        public TextColorMenuAttribute(string inLabel)
        {
            Label = inLabel;
        }

        /// <summary>
        /// The menu's label in the editor; empty uses the field's name.
        /// </summary>
        public string Label { get; private set; }
    }
}
