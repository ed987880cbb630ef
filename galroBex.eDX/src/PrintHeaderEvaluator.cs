/*
 * Expands the %Title%, %Page%, %Date% and %Time% placeholders in a header or footer expression,
 * using the print document's name and page count and the current local clock.
 */
using System;
using System.Drawing.Printing;
using System.Text.RegularExpressions;

namespace galroBex.eDX
{
	internal class PrintHeaderEvaluator
	{
		TextPrintDocument Document;

		internal PrintHeaderEvaluator( TextPrintDocument Document )
		{
			this.Document = Document;
		}

		internal string Evaluate(string Expression)
		{
			string Result = Expression;
			// Doubling $ keeps the name literal in the replacement.
			Result = Regex.Replace(Result, @"(?<Title>%Title%)", Document.DocumentName.Replace("$", "$$"));
			Result = Regex.Replace(Result, @"(?<Page>%Page%)", "" + Document.PageCount);
			Result = Regex.Replace(Result, @"(?<Date>%Date%)", DateTime.Now.ToShortDateString());
			return Regex.Replace(Result, @"(?<Time>%Time%)", DateTime.Now.ToLongTimeString());
		}
	}
}
