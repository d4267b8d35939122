/*
 * Pairs a note with a German text and its foreign-language counterpart, all three set together by
 * the constructor.
 */
using System;

namespace Mehrsprachigkeit
{
    public class StringErrorHelper
    {
        public String Deutsch;

        public String Fremdsprache;

        public String Hinweis;

        public StringErrorHelper(String Hinweis, String Deutsch, String Fremdsprache)
        {
            this.Hinweis = Hinweis;
            this.Deutsch = Deutsch;
            this.Fremdsprache = Fremdsprache;
        }
    }
}
