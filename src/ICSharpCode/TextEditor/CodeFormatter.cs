/*
 * Reformats editor text, and only text whose language is HTML is changed. Formatter picks the work
 * by the control's language and hands HTML to TAGFormatter. TAGFormatter works in passes: each
 * pass cuts the text into newline-separated rows, strips each row's leading whitespace, and
 * indents it three spaces per open-tag level. When MakeSplitRow is set, a pass also inserts
 * newlines between tags in a row. Passes repeat until one inserts no newline, so rows made by one
 * pass are indented and split again by the next. Pass drops "<br>", "<img" and "<input" tags from
 * the opening tags that raise the level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ICSharpCode.TextEditor
{
   internal class CodeFormatter
    {
       /// <summary>
       /// Comments, closing tags and self-closing tags (ending in "/>") never count as openings.
       /// </summary>
       private Regex openRegex = new Regex("<[^/^!][^<>]*(?<!/)>", RegexOptions.Compiled);
       /// <summary>
       /// Matches closing tags such as "&lt;/td&gt;"; each one found in a row lowers the indent
       /// level by one.
       /// </summary>
       private Regex closeRegex = new Regex("</[^<]*>", RegexOptions.Compiled);
       /// <summary>
       /// Matches every tag not starting with "&lt;!", closing tags included; these are the tags a
       /// row may be split after.
       /// </summary>
       private Regex tagRegex = new Regex("<[^!][^<^/]+>", RegexOptions.Compiled);

       public CodeFormatter()
       {
           // When false, TAGFormatter only reindents and finishes after a single pass, since only
           // the splitting code sets hasNext.
           MakeSplitRow = true;
       }


       /// <summary>
       /// Every language other than HTML gets its text back unchanged, either through the copy in
       /// sb or through the default branch.
       /// </summary>
       public string Formatter(TextEditorControl textEditorControl)
       {
           StringBuilder sb = new StringBuilder(textEditorControl.Text);

           switch (textEditorControl.Language)
           {
               case TextEditorControlBase.Lanuguage.CSHARP:
                   break;
               case TextEditorControlBase.Lanuguage.CSS:
                   break;
               case TextEditorControlBase.Lanuguage.PHP:
                   break;
               case TextEditorControlBase.Lanuguage.HTML:
                   sb=this.TAGFormatter(textEditorControl.Text);
                   break;
               case TextEditorControlBase.Lanuguage.JAVA:
                   break;
               case TextEditorControlBase.Lanuguage.JAVASCRIPT:
                   break;
               case TextEditorControlBase.Lanuguage.CPP:
                   break;
               case TextEditorControlBase.Lanuguage.ASP:
                   break;
               case TextEditorControlBase.Lanuguage.XHTML:
                   break;
               case TextEditorControlBase.Lanuguage.XML:
                   break;
               case TextEditorControlBase.Lanuguage.TEXT:
                   break;
               default:
                   return textEditorControl.Text;
           }
           return sb.ToString();
       }

       public bool MakeSplitRow { get; set; }

       /// <summary>
       /// The returned builder holds the whole reformatted document without a trailing newline;
       /// empty text comes back empty.
       /// </summary>
       private StringBuilder TAGFormatter(string text)
       {
           StringBuilder sb = new StringBuilder();
           // Set whenever a pass inserts a newline, which forces another pass over the new rows.
           bool hasNext = false;
           do
           {
               hasNext = false;
               // On later passes the previous output becomes the input, and indentation is rebuilt
               // from level zero.
               if (sb.Length != 0)
                   text = sb.ToString();
               sb = new StringBuilder();
               int offset = 0;
               int nextPos ;
               int splitLength;
               // Effective opening tags minus closing tags over the rows already handled in this
               // pass.
               int propertyLevel = 0;
               int splitCount = 0;
               do
               {
                   // The search starts one past offset, so every row after the first keeps its
                   // leading newline in the substring. TrimStart then strips that newline along
                   // with the old indentation.
                   nextPos = text.IndexOf("\n", Math.Min(offset + 1, text.Length));

                   if (nextPos == -1)
                   {
                       nextPos = text.Length;
                   }

                   splitLength = nextPos - offset;
                   string row = text.Substring(offset, splitLength);
                   row = row.TrimStart();
                   MatchCollection closeColl = closeRegex.Matches(row);
                   MatchCollection openColl = openRegex.Matches(row);
                   // A row that only closes tags, such as "</tr>", sits one level out to line up
                   // with its opening row; a row like "<td>x</td>" keeps the full level.
                   if (closeColl.Count != 0 && openColl.Count == 0)
                   {
                       for (int i = 0; i < propertyLevel - 1; i++)
                       {
                           row = "   " + row;
                       }

                   }
                   else
                   {
                       for (int i = 0; i < propertyLevel; i++)
                       {
                           row = "   " + row;
                       }
                   }
                   // Matches are taken again on the indented row so their indexes fit the newline
                   // inserts below.
                   MatchCollection allCloseCollection = closeRegex.Matches(row);
                   MatchCollection allOpenCollection = openRegex.Matches(row);
                   MatchCollection allTagCollection = tagRegex.Matches(row);

                   List<Match> effectiveOpenTags = this.Pass(allOpenCollection);

                   if (MakeSplitRow)
                   {
                       bool afterOpen = false;
                       int addLength = 0;

                       // The last tag never gets a newline after it. Example:
                       // "<tr><td>x</td></tr>" becomes "<tr>", "<td>x</td>", "</tr>"; the next
                       // pass leaves the middle row whole because its two tags pair up.
                       for (int i = 0; i < allTagCollection.Count - 1; i++)
                       {
                           if (!afterOpen)
                           {
                               // An opening tag followed directly by a non-opening tag of the same
                               // name, like "<td>" then "</td>", stays together with no newline
                               // after the opening tag.
                               if (openRegex.IsMatch(allTagCollection[i].Value) && (i <= allTagCollection.Count && !openRegex.IsMatch(allTagCollection[i + 1].Value)))
                               {
                                   int index = allTagCollection[i].Value.IndexOfAny(new char[] { ' ', '>' });
                                   string current = "1";
                                   string next = "2";
                                   if (index > 0)
                                   {
                                       current = allTagCollection[i].Value.Substring(0, index);
                                   }
                                   if (i < allTagCollection.Count)
                                   {
                                       int nextindex = allTagCollection[i + 1].Value.IndexOfAny(new char[] { ' ', '>' });
                                       if (nextindex > 0)
                                       {
                                           next = allTagCollection[i + 1].Value.Substring(0, nextindex);
                                       }
                                   }
                                   // Names are cut at the first space or '>', upper-cased and
                                   // stripped of '<' and '/', so "<TD class=a>" and "</td>" both
                                   // give TD.
                                   if (current.ToUpper().Trim('<', '/') == next.ToUpper().Trim('<', '/'))
                                   {
                                       afterOpen = true;
                                       continue;
                                   }
                               }
                           }
                           // A closing tag ends the pair; the newline still goes after it.
                           if (afterOpen && closeRegex.IsMatch(allTagCollection[i].Value))
                               afterOpen = false;
                           // Tag indexes come from the row before any inserts, so addLength shifts
                           // each insert by the number of newlines already added.
                           row = row.Insert(allTagCollection[i].Index + allTagCollection[i].Length + addLength, "\n");
                           addLength++;
                           hasNext = true;
                       }
                   }
                   // The level changes only after the row is indented, so a row's own opening tags
                   // indent the rows below it, not itself.
                   propertyLevel += effectiveOpenTags.Count;
                   propertyLevel -= allCloseCollection.Count;
                   sb.Append(row).Append("\n");
                   // The next row starts at this newline, which is why the search above begins at
                   // offset + 1.
                   offset = nextPos;
               } while (nextPos != text.Length);
               // Drops the newline appended after the last row, so the next pass and the result
               // both end with the last row.
               sb.Remove(sb.Length - 1, 1);
           } while (hasNext);
           return sb;
       }


       /// <summary>
       /// Keeps the matches whose upper-cased value is not exactly "&lt;BR&gt;" and does not start
       /// with "&lt;IMG" or "&lt;INPUT", so these tags, which HTML never closes, do not raise the
       /// indent level.
       /// </summary>
       private List<Match> Pass(MatchCollection openCollection)
       {
           List<Match> list = new List<Match>();
           foreach (Match m in openCollection)
           {
               if (m.Value.ToUpper() != "<BR>" && !m.Value.ToUpper().StartsWith("<IMG") && !m.Value.ToUpper().StartsWith("<INPUT"))
               {
                   list.Add(m);
               }
           }
           return list;
       }
   }
}
