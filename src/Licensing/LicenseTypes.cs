/*
 * Declares the four event delegate types, all with the sender and EventArgs shape, and the licence
 * type enumeration.
 */
namespace Licensing
{
    using System;

    internal delegate void ActivatedHandler(object sender, EventArgs e);

    internal delegate void ValidatedHandler(object sender, EventArgs e);

    internal delegate void ExpiredHandler(object sender, EventArgs e);

    internal delegate void ErrorHandler(object sender, EventArgs e);

    internal class FontOptions
    {
        /// <summary>
        /// The licence types; Trial_Days is the starting one.
        /// </summary>
        internal enum FontDescriptor
        {
            /// <summary>
            /// Trial_Days is the only named value, 0; the tests cast other numbers such as 3 to
            /// this type.
            /// </summary>
            Trial_Days
        }
    }
}
