// Replacement for NHunspell, whose Hunspell class wraps native Hunspell DLLs that do not run under Mono.
// It carries the members Rechtschreibung calls (constructor with .aff/.dic paths, Spell, Suggest,
// Dispose) and does the work with the managed Hunspell port WeCantSpell.Hunspell on the same dictionaries.
using System;
using System.Collections.Generic;
using System.Linq;
using WeCantSpell.Hunspell;

namespace NHunspell
{
    public class Hunspell : IDisposable
    {
        private WordList wörter;

        public Hunspell(string affFile, string dictFile)
        {
            wörter = WordList.CreateFromFiles(dictFile, affFile);
        }

        public bool Spell(string word)
        {
            return wörter.Check(word);
        }

        public List<string> Suggest(string word)
        {
            return wörter.Suggest(word).ToList();
        }

        public void Dispose()
        {
            wörter = null;
        }
    }
}
