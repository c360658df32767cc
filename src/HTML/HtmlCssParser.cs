/*
 * Turns style sheet text into StyleRecord entries in an HtmlCssStyles collection. CssGetStyles
 * gathers characters into selector, property-name or property-value text and acts on braces,
 * colons and semicolons. Each finished name and value pair is lowercased and added to the newest
 * record in CssStyles.styles. Line breaks are dropped everywhere. The parser keeps no state
 * between calls.
 */
using System.Collections;

namespace EvbeVex.HTML
{
    /// <summary>
    /// Summary description for HtmlCssParser.
    /// </summary>
    internal class HtmlCssParser
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HtmlCssParser()
        {
        }


        /// <summary>
        /// Reads a style sheet one char at a time as a three-state machine: selector text, then
        /// property name, then property value.
        /// </summary>
        public void CssGetStyles(char[] cssChars, HtmlCssStyles CssStyles)
        {
            int i_max = cssChars.Length;
            int i = 0;

            string s_selector = "";
            string s_propertyname = "";
            string s_propertyvalue = "";
            string[] s_selectors;
            ArrayList al_selectors;
            ReadNow read_now = ReadNow.selector;

            while (i < i_max)
            {
                bool jump = false;

                // Tabs and spaces are not handled here; they are kept and only removed from the
                // ends by Trim when the text is used.
                switch (cssChars[i])
                {
                    case '\n':
                        jump = true;
                        break;
                    case '\r':
                        jump = true;
                        break;


                    case '{':
                        s_selector = s_selector.Trim();
                        // Splitting on space, comma, dot and hash turns "div.note, p" into "div",
                        // "note" and "p"; the class and id markers themselves are dropped.
                        s_selectors = s_selector.Split(new char[] { ' ', ',', '.', '#' });
                        al_selectors = new ArrayList();
                        foreach (string sl in s_selectors)
                        {
                            // Adjacent separators leave empty pieces, which are skipped.
                            if (sl.Trim() != "")
                            {
                                al_selectors.Add(sl);
                            }
                        }

                        // From here on, the newest entry of CssStyles.styles is treated as the
                        // record for this rule.
                        StyleRecord sr = new StyleRecord(((string)al_selectors[0]).ToLower(),CssStyles);

                        if (al_selectors.Count > 1)
                        {
                            //has more selectors name (cascade)
                            int z;
                            for (z = 1; z < al_selectors.Count; z++)
                            {
                                sr = new StyleRecord(((string)al_selectors[z]).ToLower(), CssStyles);
                            }

                            // Each earlier record of this rule takes the property_names and
                            // property_values of the last record, which is the one NewProperty
                            // adds to below. Example with three names: the records at Count-3 and
                            // Count-2 take them from the one at Count-1.
                            for(z=0;z<al_selectors.Count-1;z++)
                            {
                                ((StyleRecord)CssStyles.styles[CssStyles.styles.Count - 2 - z]).property_names = ((StyleRecord)CssStyles.styles[CssStyles.styles.Count - 1]).property_names;
                                ((StyleRecord)CssStyles.styles[CssStyles.styles.Count - 2 - z]).property_values = ((StyleRecord)CssStyles.styles[CssStyles.styles.Count - 1]).property_values;

                            }
                        }

                        // Cleared so the next rule's selector starts empty.
                        s_selector = "";
                        read_now = ReadNow.property_name;
                        jump = true;
                        break;
                    case '}':
                        // Stores a final declaration that has no closing semicolon. After "}",
                        // characters are read as selector text again.
                        if (s_propertyname.Trim() != "" || s_propertyvalue.Trim() != "")
                        {
                            s_propertyname = s_propertyname.Trim();
                            s_propertyvalue = s_propertyvalue.Trim();
                            ((StyleRecord)CssStyles.styles[CssStyles.styles.Count - 1]).NewProperty(s_propertyname.ToLower(),
                                                                                                    s_propertyvalue.ToLower());
                        }
                        read_now = ReadNow.selector;
                        s_propertyname = "";
                        s_propertyvalue = "";
                        jump = true;
                        break;
                    // Only the first colon switches name to value. Later colons, as in
                    // "url(http:...)", fall through and are not added to the value either. In a
                    // selector, as in "a:hover", the colon is kept.
                    case ':':   // comutator     (*p name *p value)
                        if (read_now == ReadNow.property_name)
                        {
                            read_now = ReadNow.property_value;
                        }
                        jump = read_now != ReadNow.selector;
                        break;
                    case ';':   // delimitador    (*p name *p value;)
                        // Empty declarations, such as in ";;", add nothing.
                        if (s_propertyname.Trim() != "" || s_propertyvalue.Trim() != "")
                        {
                            s_propertyname = s_propertyname.Trim();
                            s_propertyvalue = s_propertyvalue.Trim();
                            ((StyleRecord)CssStyles.styles[CssStyles.styles.Count - 1]).NewProperty(s_propertyname.ToLower(),
                                                                                                    s_propertyvalue.ToLower());
                        }
                        read_now = ReadNow.property_name;
                        s_propertyname = "";
                        s_propertyvalue = "";
                        jump = true;
                        break;
                    // The "|" character has no handling of its own and is added to the current
                    // text like any other character.
                    case '|':   // scope selector
                        
                        break;

                    default:
                        break;
                }

                // Characters not consumed above are appended to the text of the current state,
                // with inner spaces kept.
                if (!jump)
                {
                    switch (read_now)
                    {
                        case ReadNow.selector:
                            s_selector += cssChars[i];
                            break;
                        case ReadNow.property_name:
                            s_propertyname += cssChars[i];
                            break;
                        case ReadNow.property_value:
                            s_propertyvalue += cssChars[i];
                            break;
                        default:
                            break;
                    }
                }

                i++;
            }
        }
    }
}
