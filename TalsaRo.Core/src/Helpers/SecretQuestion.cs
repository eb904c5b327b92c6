using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Answers the old portal's security question on its policy view page: a sum, difference or
    /// product of two numbers ("What is 7 plus 5?" gives "12"). A question without two numbers gets
    /// an empty answer.
    /// </summary>
    public static class SecretQuestion
    {
        public static string Answer(string html)
        {
            var text = WebUtility.HtmlDecode(Regex.Replace(html ?? string.Empty, "<[^>]*>", " ")).ToLowerInvariant();
            var numbers = Regex.Matches(text, @"\d+").Cast<Match>().Select(m => long.Parse(m.Value)).ToList();
            if (numbers.Count < 2)
                return string.Empty;
            if (Regex.IsMatch(text, @"minus|subtract|difference|\d\s*-\s*\d"))
                return (numbers[0] - numbers[1]).ToString();
            if (Regex.IsMatch(text, @"times|multipl|product|\d\s*[x*]\s*\d"))
                return (numbers[0] * numbers[1]).ToString();
            return (numbers[0] + numbers[1]).ToString();
        }
    }
}
