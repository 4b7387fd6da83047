using System.Text;

namespace RalroRo.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Word wrap: a space becomes '\n' where the next word would pass width characters. A longer
		/// word keeps a line of its own.
		/// </summary>
		public static string Wrap(this string text, int width)
		{
			StringBuilder sb = new StringBuilder();
			int lineLength = 0;
			foreach (string word in text.Split(' '))
			{
				if (sb.Length > 0)
				{
					bool wrap = lineLength + 1 + word.Length > width;
					sb.Append(wrap ? '\n' : ' ');
					lineLength = wrap ? 0 : lineLength + 1;
				}
				sb.Append(word);
				int lastNewLine = word.LastIndexOf('\n');
				lineLength = lastNewLine < 0 ? lineLength + word.Length : word.Length - lastNewLine - 1;
			}
			return sb.ToString();
		}
	}
}
