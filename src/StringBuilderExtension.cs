/*
 * Adds an extension that appends a composite-formatted string and then a line terminator,
 * returning the builder for chaining.
 */
using System.Text;

namespace LegendOfFaerghailViewer
{
    public static class StringBuilderExtension
    {
        // AppendFormat followed by AppendLine.
        public static StringBuilder AppendLineFormat(this StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(format, args).AppendLine();
        }
    }
}
