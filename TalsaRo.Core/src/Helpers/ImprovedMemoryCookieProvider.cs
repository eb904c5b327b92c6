/*
 * Keeps AngleSharp cookies in one CookieContainer keyed by the origin URL, and reorders Set-Cookie
 * values that start with a $Version attribute before they are stored.
 */
using System;
using System.Net;

namespace TalsaRo.Core.Helpers
{
    using AngleSharp;
    using AngleSharp.Io;

    public class ImprovedMemoryCookieProvider : ICookieProvider
    {
        readonly CookieContainer _container;

        public ImprovedMemoryCookieProvider()
        {
            _container = new CookieContainer();
        }

        public CookieContainer Container => _container;

        public string GetCookie(Url origin)
        {
            return _container.GetCookieHeader(new Uri(origin.Href));
        }

        public void SetCookie(Url origin, string value)
        {
            // A leading $Version attribute is moved behind the cookie pairs and loses its dollar
            // sign, so "$Version=1; a=b" becomes " a=b;Version=1". A value with no semicolon only
            // loses its first character.
            if (value.StartsWith("$Version", StringComparison.OrdinalIgnoreCase))
            {
                var index = value.IndexOf(';');

                if (index >= 0)
                {
                    var rest = value.Substring(index + 1);
                    var version = value.Substring(1, index - 1);
                    var semi = rest.EndsWith(";") ? String.Empty : ";";
                    value = $"{rest}{semi}{version}";
                }
                else
                {
                    value = value.Substring(1);
                }
            }

            _container.SetCookies(new Uri(origin.Href), value);
        }
    }
}
