/*
 * Rewrites a label's text each time it changes, replacing certain angle-bracket tags with the name
 * of the input element that the local player's Rewired input binds to an action, colored with
 * FF9C00. The text is copied into a reusable char buffer that ends in '\0', scanned, and copied
 * into a second buffer one character at a time. At each '<', ParseXmlElements hashes the tag's
 * name and quoted value, and for a known pair it appends the input name instead. Tags it does not
 * recognise are copied unchanged.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
    public class LabelParser : MonoBehaviour
    {
        /// <summary>
        /// Holds the name and value hashes of one tag, where the quoted value starts in the tag
        /// buffer, and how many value characters were hashed.
        /// </summary>
        public struct XmlAttribute
        {
            public int NameHashCode;
            public int ValueHashCode;
            public int StartIndex;
            public int Length;
        }

        [SerializeField]
        TMPLabelViewAdapter _label;

        /// <summary>
        /// _chars holds the incoming text and _newChars the rewritten text, whose first
        /// _newCharCount entries are valid. _tagChars holds the characters of the tag being parsed;
        /// all three buffers are reused between calls.
        /// </summary>
        char[] _chars;
        char[] _newChars;
        char[] _tagChars;

        int _newCharCount;

        void Awake()
        {
            if (_label != null)
            {
                _label.TextChanged += Label_TextChanged;
            }
        }

        void OnDestroy()
        {
            if (_label != null)
            {
                _label.TextChanged -= Label_TextChanged;
            }
        }

        void Label_TextChanged(ILabelViewAdapter sender, EventArgs args)
        {
            var stringToEdit = sender.Text;
            if (string.IsNullOrEmpty(stringToEdit))
            {
                return;
            }

            // The buffers are cleared or reallocated first so that a shorter text never reads
            // leftovers from an earlier, longer one; the zero after the copied text ends the scan.
            InitializeCharBuffers(stringToEdit.Length);

            FillCharBuffer(stringToEdit, ref _chars);

            _newCharCount = 0;

            for (int index = 0; index < _chars.Length; index += 1)
            {
                var current = _chars[index];
                if (current == 0)
                {
                    break;
                }

                if (_chars[index] is '<')
                {
                    // On success, endIndex is the position of '>', and the loop's increment then
                    // moves past it, so the whole tag from '<' through '>' is left out of the
                    // output.
                    if (ParseXmlElements(_chars, index + 1, out int endIndex))
                    {
                        index = endIndex;
                        continue;
                    }
                }

                ResizeCharBuffer(_newCharCount, ref _newChars);
                _newChars[_newCharCount] = _chars[index];
                _newCharCount += 1;
            }

            sender.Text = new string(_newChars, 0, _newCharCount);
        }

        void InitializeCharBuffers(int length)
        {
            // Both text buffers are reallocated only when the text no longer fits; otherwise they
            // are zeroed. CreateCharBuffer always gives at least length + 1 slots, so a newly
            // sized _chars keeps a '\0' after the text.
            if (_chars == null || length > _chars.Length)
            {
                CreateCharBuffer(length, out _chars);
                CreateCharBuffer(length, out _newChars);
            }
            else
            {
                ClearCharBuffer(ref _chars);
                ClearCharBuffer(ref _newChars);
            }

            if (_tagChars == null)
            {
                // Asking for 32 yields 64 slots, because the size is NextPowerOfTwo(33).
                CreateCharBuffer(32, out _tagChars);
            }
            else
            {
                ClearCharBuffer(ref _tagChars);
            }
        }

        bool ParseXmlElements(char[] chars, int startIndex, out int endIndex)
        {
            bool foundEnd = false;

            // state becomes 1 after '=': characters up to and including '=' feed the name hash,
            // and later ones the value. valueState becomes 1 at the first '"' after that, and from
            // then on non-quote characters feed the value hash.
            int state = 0;
            int valueState = 0;
            int tagIndex = 0;
            var attribute = new XmlAttribute();

            endIndex = startIndex;

            for (int index = startIndex; index < chars.Length; index += 1)
            {
                var current = chars[index];
                if (current == 0)
                {
                    break;
                }

                // Stops at the first '>'. If '\0' or the end of the array comes first, foundEnd
                // stays false, and the caller copies the '<' as ordinary text.
                if (current is '>')
                {
                    foundEnd = true;
                    ResizeCharBuffer(tagIndex, ref _tagChars);
                    _tagChars[tagIndex] = '\0';
                    endIndex = index;

                    break;
                }

                ResizeCharBuffer(tagIndex, ref _tagChars);
                _tagChars[tagIndex] = current;
                tagIndex++;

                if (state == 1)
                {
                    if (valueState == 0)
                    {
                        if (current is '"')
                        {
                            valueState = 1;
                            attribute.StartIndex = tagIndex;
                        }
                    }
                    else
                    {
                        if (current != '"')
                        {
                            // The + binds tighter than ^, so this computes (h * 33) XOR c. For a
                            // value starting with 'a' (97), the hash goes from 0 to 0 XOR 97 = 97.
                            attribute.ValueHashCode = (attribute.ValueHashCode << 5) + attribute.ValueHashCode ^ (int)current;
                            attribute.Length++;
                        }
                    }
                }
                else
                {
                    // The name hash is h * 7 + c, so the two characters 'a' and 'b' (97 and 98)
                    // give 97 * 7 + 98 = 777.
                    attribute.NameHashCode = (attribute.NameHashCode << 3) - attribute.NameHashCode + (int)current;
                }

                if (current is '=')
                {
                    state = 1;
                }
            }

            if (!foundEnd)
            {
                return false;
            }

            string tagString;
            // Only the two listed name hashes are handled; any other tag returns false and is kept
            // as written in the output.
            switch (attribute.NameHashCode)
            {
                case 29790:
                case 42558:
                    // A value hash not in this list leaves an empty string, which is still passed
                    // to FormatColor and appended.
                    tagString = string.Empty;
                    switch (attribute.ValueHashCode)
                    {
                        case -784466810:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.Activate);
                            break;
                        }

                        case -1691680381:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.UIRightShoulder);
                            break;
                        }

                        case -1174368926:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.Backpack);
                            break;
                        }

                        case -247528402:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.Inventory);
                            break;
                        }

                        case 105489225:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.LeftShoulderButton);
                            break;
                        }

                        case 444442249:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.Jump);
                            break;
                        }

                        case -363747654:
                        {
                            tagString = RewiredUtilities.GetActionElementName(PlayerRegistry.LocalPlayer.Input, RInput.Action.CraftingMenu);
                            break;
                        }
                    }

                    tagString = Utilities.UGUI.UGUITools.FormatColor(tagString, "FF9C00");
                    InsertStringIntoCharBuffer(endIndex, tagString, ref _newChars);
                    return true;
            }

            return false;
        }

        void CreateCharBuffer(int length, out char[] buffer)
        {
            // Small sizes round up to a power of two above length, and large ones add 256 spare
            // slots: 10 gives NextPowerOfTwo(11) = 16, 1024 gives 2048, and 2000 gives 2256.
            int bufferSize = length > 1024 ? length + 256 : Mathf.NextPowerOfTwo(length + 1);
            buffer = new char[bufferSize];
        }

        void ResizeCharBuffer(int length, ref char[] buffer)
        {
            // Reallocates only when length is not a valid index into the buffer, and copies the
            // old contents into the larger array.
            if (length >= buffer.Length)
            {
                CreateCharBuffer(length, out char[] newBuffer);

                for (int i = 0; i < buffer.Length; i += 1)
                {
                    newBuffer[i] = buffer[i];
                }

                buffer = newBuffer;
            }
        }

        void FillCharBuffer(string text, ref char[] buffer)
        {
            if (string.IsNullOrEmpty(text))
            {
                buffer[0] = '\0';
                return;
            }

            int index = 0;
            for (int i = 0; i < text.Length; i += 1)
            {
                buffer[index] = text[i];
                index += 1;
            }
        }

        void InsertStringIntoCharBuffer(int startIndex, string text, ref char[] buffer)
        {
            int textLength = text.Length;
            ResizeCharBuffer(_newCharCount + textLength, ref buffer);

            int textIndex = 0;
            // The loop runs textLength times. Each character is written at _newCharCount, which
            // advances, so characters copied afterwards follow the inserted text.
            for (int i = startIndex; i < startIndex + textLength; i += 1)
            {
                buffer[_newCharCount] = text[textIndex];
                _newCharCount += 1;

                textIndex += 1;
            }
        }

        void ClearCharBuffer(ref char[] buffer)
        {
            for (int i = 0; i < buffer.Length; i += 1)
            {
                buffer[i] = '\0';
            }
        }
    }
}
