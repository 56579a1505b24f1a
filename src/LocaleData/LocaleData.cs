/*
 * Maps fixed keys to the texts shown to the user, some with format placeholders such as {0} and
 * {1} for callers to fill; Translate is a plain dictionary lookup.
 */
using System.Collections.Generic;

namespace LocaleData
{
    /// <summary>
    /// The texts shown to the user, by key.
    /// </summary>
    public static class LocaleData
    {
        /// <summary>
        /// Keys for the library browser share the LibView| prefix, and the others have none.
        /// </summary>
        static Dictionary<string,string> texts=new Dictionary<string,string>
        {
            {"LibView|CurrLib","Library: {0}"},
            {"LibView|RootLib","Parent library: {0}"},
            {"LibView|SubLibs","Sub-libraries:"},
            {"LibView|Scripts","Scripts:"},
            {"LibView|LibElement","{0}. {1}"},
            {"LibView|LibBack","-1. back (to the parent library)"},
            {"LibView|Read","Number or name: "},
            {"LibView|InvalidId","There is no entry {0}."},
            {"LibView|AnsNotDef","\"{0}\" is neither a number nor a name here."},
            {"PreCompFileFilter","Precompiled script (*.sacl)|*.sacl"},
            {"Running","Running"},
            {"SetKey","Set key"},
        };

        public static string Translate(string key)
        {
            // An unknown key throws KeyNotFoundException instead of returning null or a fallback
            // text.
            return texts[key];
        }
    }
}
