using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Text that keeps its line and character layout so a substring's local rectangle can be measured.
/// </summary>
public class ExtendedText : Text
{
    private IList<UILineInfo> _lines;
    private IList<UICharInfo> _characters;

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        base.OnPopulateMesh(toFill);

        // Copied on every mesh rebuild. getLocalBoundsOf fails until the first rebuild has filled
        // these.
        this._lines = new List<UILineInfo>(cachedTextGeneratorForLayout.lines);
        this._characters = new List<UICharInfo>(cachedTextGeneratorForLayout.characters);
    }
    /// <summary>
    /// Only the first occurrence of part is measured. The result is the width from the start of
    /// part on its first line, the x before it minus offset.x, and y going down one line height per
    /// line skipped.
    /// </summary>
    public Rect getLocalBoundsOf(string part, Vector2 offset, bool ignoreChevrons = false)
    {
        int startPartIdx    = this.text.IndexOf(part);

        int endPartIdx = startPartIdx + part.Length - 1;

        Rect containerRect = new Rect();

        for (int lineIdx = 0; lineIdx < this._lines.Count; lineIdx++) 
        {
            // Final fix:
            // OMG! The last line info has it's startCharIdx set AFTER the END of the last character ( There is no line info or char info because of this in cachedTextGeneratorForLayout )...

            if (lineIdx < this._lines.Count - 1) // -- IF NOT LAST
            {
                // -- If line doesn't contain the word.
                if (this._lines[lineIdx + 1].startCharIdx <= startPartIdx)
                {
                    containerRect.y -= this._lines[lineIdx].height;
                    continue;
                }
            }

            // On the last line, the line ends with the text.
            int endLineIdx = lineIdx < this._lines.Count - 1 ? this._lines[lineIdx + 1].startCharIdx - 1 : this.text.Length - 1;

            // -- if not last line AND ( char_idx_in_part(startLine) < part_endIdx ) -- If line is after the end of the world..
            if (lineIdx != this._lines.Count - 1)
            {
                if (this._lines[lineIdx].startCharIdx >= endPartIdx)
                {
                    continue;
                }
            }

            containerRect.height = this._lines[lineIdx].height;

            bool isInChevronMode = false;
            // -- For each character since the start of the line, until the start of the world ( OR also for last line, until end of line )
            for (int charIdx = this._lines[lineIdx].startCharIdx; charIdx < startPartIdx; charIdx++)
            {
                if (ignoreChevrons)
                {
                    // -- If is char is beginning a chevron mode -> don't count the characters !
                    if (this.text[charIdx] == '<')
                    {
                        isInChevronMode = true;
                    }
                    // -- Char ending chevrons mode, make a continue so the variable isn't overiden by any case.
                    if (this.text[charIdx] == '>')
                    {
                        isInChevronMode = false;
                        continue;
                    }

                    if (isInChevronMode)
                    {
                        continue;
                    }
                }

                // Characters with a NaN width are skipped.
                if (float.IsNaN(this._characters[charIdx].charWidth))
                {
                    continue;
                }

                containerRect.x += this._characters[charIdx].charWidth;
            }

            // Stops at whichever comes first: the end of the part or the end of the line, so a
            // part that wraps is measured on its first line only.
            for (int charIdx = startPartIdx; charIdx < Mathf.Min(endPartIdx, endLineIdx); charIdx++)
            {
                if (float.IsNaN(this._characters[charIdx].charWidth))
                {
                    continue;
                }

                containerRect.width += this._characters[charIdx].charWidth;
            }

            // Final fix: 
            // The width of the last character isn't included... ( I don't know, really )... so I just add it.
            containerRect.width += this._characters[Mathf.Min(endPartIdx, endLineIdx)].charWidth;

            // -- This is an ugly hack to be relative to the pivot.
            // -- If my pivot is in the center, and I want to get the X position, it should be HALF of the rect transform width + the word X distance
            containerRect.x -= offset.x;
            containerRect.y += offset.y;

            break;
        }

        // Horizontal / Vertical Alignment
        // -- 'Cause I'm drunk and really hate it when I have to do modifications because I changed alignment position ;p.
        containerRect.y -= (this.rectTransform.rect.height - this.preferredHeight) * .5f;

        return containerRect;
    }
}
