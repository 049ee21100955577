using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// The views' layout files (*.cfg), read by itrHudView.LoadData with FileIO: u32 view name,
    /// u8 is-physical-view, u32 element count, per element u32 type (1 button, 2 image, 3 text) and
    /// its record, then u32 sprite-set-name count and u32 action-name count (0 and 0 here).
    ///
    /// Records (itrBaseUIObject, itrUIObjectText, itrUIObjectImage, itrUIObjectButton):
    ///   base   u32 name, f32 centre x, y, f32 width, height, f32 angle (radians), f32 alpha, red,
    ///          green, blue
    ///   text   base, u8 alignment, u8 text alignment, i32 max chars, f32 scale, i32 font, str8 text
    ///   image  base, i32 sprite set, i32 sprite id, u8 animated (0 here), then a text record: the
    ///          title
    ///   button image, u8 enabled, f32 touch width, height, f32 touch offset x, y, then u32 function
    ///          names for began, move, end, end inside (a tap), end outside (0 = none)
    ///
    /// The sources (data/layouts/*.txt) place elements in landscape screen pixels: x to the right
    /// (0-800), y down (0-480), width and height as seen. The views work in the phone's portrait
    /// space, where screen pixel (x, y) is the point (480 - y, 800 - x); images and buttons are
    /// turned -90 degrees and texts +90 degrees there (as the views turn the ones they build), so
    /// they stand upright on the landscape screen.
    ///
    /// Source lines:
    ///   view NAME                                  the view's name (hashed)
    ///   button NAME X Y W H [key=value ...] ["title"]
    ///   image  NAME X Y W H [key=value ...] ["title"]
    ///   text   NAME X Y W H [key=value ...] ["text"]
    ///   for VAR FIRST LAST COLUMNS X0 Y0 DX DY ... end   repeats the lines between (see expandLoops)
    /// Keys: tap= began= move= end= outside= (function names), sprite=SET:ID (255:255 = no
    /// texture), color=RRGGBB, alpha=A, textcolor=RRGGBB, scale=S, font=N, align=left|center,
    /// max=N (characters the text starts with room for), touch=W,H, disabled.
    /// X and Y are the element's centre; a text with align=left starts at X instead. A text's
    /// width (W) is the width its lines wrap at; W=0 never wraps.
    /// </summary>
    public static class Layouts
    {
        private const uint UI_TYPE_BUTTON = 1;
        private const uint UI_TYPE_IMAGE = 2;
        private const uint UI_TYPE_TEXT = 3;

        private const float SCREEN_WIDTH = 800.0f;
        private const float SCREEN_HEIGHT = 480.0f;
        private const float HALF_PI = (float)(System.Math.PI / 2.0);

        private const string DEFAULT_BUTTON_COLOR = "4A7DB5";
        private const string DEFAULT_IMAGE_COLOR = "55606E";
        private const string DEFAULT_TEXT_COLOR = "FFFFFF";
        private const int MIN_MAX_CHARS = 24;

        private static readonly HashSet<string> s_keys = new HashSet<string>
        {
            "tap", "began", "move", "end", "outside", "sprite", "color", "alpha", "textcolor",
            "scale", "font", "align", "max", "touch", "disabled"
        };

        public class Element
        {
            public uint m_iType;
            public string m_szName;
            public float m_fX, m_fY, m_fW, m_fH;
            public Dictionary<string, string> m_options = new Dictionary<string, string>();
            public string m_szText = "";
            public string m_szSource;
        }

        public class Layout
        {
            public string m_szFile;
            public string m_szViewName;
            public List<Element> m_elements = new List<Element>();
        }

        /// <summary>
        /// Reads data/layouts/&lt;name&gt;.txt; the archive entry is &lt;name&gt;.cfg.
        /// </summary>
        public static Layout read(string pszName)
        {
            string source = "layouts/" + pszName + ".txt";
            Layout layout = new Layout();
            layout.m_szFile = pszName + ".cfg";
            HashSet<string> names = new HashSet<string>();

            foreach (KeyValuePair<string, string> line in expandLoops(DataFiles.readLines(source), source))
            {
                string where = line.Key;
                List<string> words = split(line.Value, where);
                string kind = words[0];
                if (kind == "view")
                {
                    layout.m_szViewName = words[1];
                    continue;
                }

                Element element = new Element();
                element.m_szSource = where;
                switch (kind)
                {
                    case "button": element.m_iType = UI_TYPE_BUTTON; break;
                    case "image": element.m_iType = UI_TYPE_IMAGE; break;
                    case "text": element.m_iType = UI_TYPE_TEXT; break;
                    default: throw new InvalidDataException(where + ": unknown element kind " + kind);
                }
                if (words.Count < 6)
                {
                    throw new InvalidDataException(where + ": expected KIND NAME X Y W H");
                }
                element.m_szName = words[1];
                element.m_fX = number(words[2], where);
                element.m_fY = number(words[3], where);
                element.m_fW = number(words[4], where);
                element.m_fH = number(words[5], where);
                for (int i = 6; i < words.Count; ++i)
                {
                    string word = words[i];
                    if (word.StartsWith("\""))
                    {
                        element.m_szText = word.Substring(1, word.Length - 2);
                    }
                    else
                    {
                        int iAt = word.IndexOf('=');
                        string key = iAt < 0 ? word : word.Substring(0, iAt);
                        if (!s_keys.Contains(key))
                        {
                            throw new InvalidDataException(where + ": unknown key " + key);
                        }
                        element.m_options[key] = iAt < 0 ? "" : word.Substring(iAt + 1);
                    }
                }
                if (!names.Add(element.m_szName))
                {
                    throw new InvalidDataException(where + ": " + element.m_szName + " is named twice");
                }
                layout.m_elements.Add(element);
            }

            if (layout.m_szViewName == null)
            {
                throw new InvalidDataException(source + ": no view line");
            }
            return layout;
        }

        /// <summary>
        /// Expands "for VAR FIRST LAST COLUMNS X0 Y0 DX DY" ... "end" blocks: the lines inside are
        /// repeated for VAR = FIRST..LAST, the k-th copy (from 0) placed at x = X0 + DX * (k %
        /// COLUMNS), y = Y0 + DY * (k / COLUMNS). In the copies {VAR}, {x} and {y}, optionally
        /// followed by +N or -N, become those numbers. Returns (where, line) pairs.
        /// </summary>
        private static List<KeyValuePair<string, string>> expandLoops(List<KeyValuePair<int, string>> lines, string pszSource)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < lines.Count; ++i)
            {
                string where = pszSource + ":" + lines[i].Key;
                List<string> words = split(lines[i].Value, where);
                if (words[0] != "for")
                {
                    result.Add(new KeyValuePair<string, string>(where, lines[i].Value));
                    continue;
                }
                if (words.Count != 9)
                {
                    throw new InvalidDataException(where + ": expected for VAR FIRST LAST COLUMNS X0 Y0 DX DY");
                }
                string var = words[1];
                int iFirst = (int)number(words[2], where), iLast = (int)number(words[3], where), iColumns = (int)number(words[4], where);
                float fX0 = number(words[5], where), fY0 = number(words[6], where), fDX = number(words[7], where), fDY = number(words[8], where);

                List<KeyValuePair<int, string>> body = new List<KeyValuePair<int, string>>();
                for (++i; i < lines.Count && lines[i].Value != "end"; ++i)
                {
                    body.Add(lines[i]);
                }
                if (i == lines.Count)
                {
                    throw new InvalidDataException(where + ": for without end");
                }

                for (int v = iFirst; v <= iLast; ++v)
                {
                    int k = v - iFirst;
                    Dictionary<string, float> values = new Dictionary<string, float>();
                    values[var] = v;
                    values["x"] = fX0 + fDX * (k % iColumns);
                    values["y"] = fY0 + fDY * (k / iColumns);
                    foreach (KeyValuePair<int, string> line in body)
                    {
                        string text = System.Text.RegularExpressions.Regex.Replace(line.Value, @"\{(\w+)([+-][0-9.]+)?\}", m =>
                        {
                            float value;
                            if (!values.TryGetValue(m.Groups[1].Value, out value))
                            {
                                return m.Value;
                            }
                            if (m.Groups[2].Success)
                            {
                                value += number(m.Groups[2].Value, where);
                            }
                            return value.ToString(CultureInfo.InvariantCulture);
                        });
                        result.Add(new KeyValuePair<string, string>(pszSource + ":" + line.Key + " (" + var + "=" + v + ")", text));
                    }
                }
            }
            return result;
        }

        public static byte[] build(Layout layout)
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeInt(ELVEVIO.elvevioHash.hashValue(layout.m_szViewName));
            pFile.writeBool(false);
            pFile.writeInt((uint)layout.m_elements.Count);
            foreach (Element element in layout.m_elements)
            {
                pFile.writeInt(element.m_iType);
                switch (element.m_iType)
                {
                    case UI_TYPE_TEXT:
                        writeText(pFile, element, element.m_szName, element.m_szText, option(element, "color", DEFAULT_TEXT_COLOR));
                        break;
                    case UI_TYPE_IMAGE:
                        writeImage(pFile, element, DEFAULT_IMAGE_COLOR);
                        break;
                    case UI_TYPE_BUTTON:
                        writeImage(pFile, element, DEFAULT_BUTTON_COLOR);
                        writeButton(pFile, element);
                        break;
                }
            }
            pFile.writeInt(0);
            pFile.writeInt(0);
            return pFile.getBytes();
        }

        private static void writeBase(ContentFile pFile, Element element, string pszName, float fAngle, string pszColor)
        {
            pFile.writeInt(pszName.Length == 0 ? 0 : ELVEVIO.elvevioHash.hashValue(pszName));
            pFile.writeFloat(SCREEN_HEIGHT - element.m_fY);
            pFile.writeFloat(SCREEN_WIDTH - element.m_fX);
            pFile.writeFloat(element.m_fW);
            pFile.writeFloat(element.m_fH);
            pFile.writeFloat(fAngle);
            pFile.writeFloat(number(option(element, "alpha", "1"), element.m_szSource));
            float[] rgb = colour(pszColor, element.m_szSource);
            pFile.writeFloat(rgb[0]);
            pFile.writeFloat(rgb[1]);
            pFile.writeFloat(rgb[2]);
        }

        /// <summary>
        /// A text record; an image's or button's title is one too, centred on its element, with
        /// no name and no wrapping.
        /// </summary>
        private static void writeText(ContentFile pFile, Element element, string pszName, string pszText, string pszColor)
        {
            bool bTitle = element.m_iType != UI_TYPE_TEXT;
            Element text = element;
            if (bTitle)
            {
                text = new Element();
                text.m_iType = UI_TYPE_TEXT;
                text.m_fX = element.m_fX;
                text.m_fY = element.m_fY;
                text.m_fW = 0;
                text.m_fH = element.m_fH;
                text.m_szSource = element.m_szSource;
                foreach (string key in new string[] { "scale", "font", "max" })
                {
                    if (element.m_options.ContainsKey(key))
                    {
                        text.m_options[key] = element.m_options[key];
                    }
                }
            }

            writeBase(pFile, text, pszName, HALF_PI, pszColor);
            bool bLeft = option(text, "align", "center") == "left";
            pFile.writeByte((byte)(bLeft ? 0 : 1));     // Font.Alignment
            pFile.writeByte((byte)(bLeft ? 0 : 1));     // Font.TextAlignment
            int iMax = (int)number(option(text, "max", "0"), text.m_szSource);
            pFile.writeSignedInt(System.Math.Max(System.Math.Max(iMax, pszText.Length), MIN_MAX_CHARS));
            pFile.writeFloat(number(option(text, "scale", "1"), text.m_szSource));
            pFile.writeSignedInt((int)number(option(text, "font", "0"), text.m_szSource));
            pFile.writeString(pszText.Replace("\\n", "\n"), false);
        }

        private static void writeImage(ContentFile pFile, Element element, string pszDefaultColor)
        {
            writeBase(pFile, element, element.m_szName, -HALF_PI, option(element, "color", pszDefaultColor));
            string[] sprite = option(element, "sprite", "0:0").Split(':');
            pFile.writeSignedInt((int)number(sprite[0], element.m_szSource));
            pFile.writeSignedInt((int)number(sprite[1], element.m_szSource));
            pFile.writeBool(false);
            writeText(pFile, element, "", element.m_szText, option(element, "textcolor", DEFAULT_TEXT_COLOR));
        }

        private static void writeButton(ContentFile pFile, Element element)
        {
            pFile.writeBool(!element.m_options.ContainsKey("disabled"));
            string[] touch = option(element, "touch", element.m_fW.ToString(CultureInfo.InvariantCulture) + "," + element.m_fH.ToString(CultureInfo.InvariantCulture)).Split(',');
            pFile.writeFloat(number(touch[0], element.m_szSource));
            pFile.writeFloat(number(touch[1], element.m_szSource));
            pFile.writeFloat(0.0f);
            pFile.writeFloat(0.0f);
            foreach (string key in new string[] { "began", "move", "end", "tap", "outside" })
            {
                string function = option(element, key, "");
                pFile.writeInt(function.Length == 0 ? 0 : ELVEVIO.elvevioHash.hashValue(function));
            }
        }

        private static string option(Element element, string pszKey, string pszDefault)
        {
            string value;
            return element.m_options.TryGetValue(pszKey, out value) ? value : pszDefault;
        }

        private static float number(string pszValue, string pszWhere)
        {
            float value;
            if (!float.TryParse(pszValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new InvalidDataException(pszWhere + ": not a number: " + pszValue);
            }
            return value;
        }

        private static float[] colour(string pszHex, string pszWhere)
        {
            if (pszHex.Length != 6)
            {
                throw new InvalidDataException(pszWhere + ": colour must be RRGGBB: " + pszHex);
            }
            float[] rgb = new float[3];
            for (int i = 0; i < 3; ++i)
            {
                rgb[i] = int.Parse(pszHex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255.0f;
            }
            return rgb;
        }

        /// <summary>
        /// Splits a line at spaces, keeping "quoted text" (with its quotes) as one word.
        /// </summary>
        private static List<string> split(string pszLine, string pszWhere)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool bQuoted = false;
            foreach (char c in pszLine)
            {
                if (c == '"')
                {
                    bQuoted = !bQuoted;
                    word.Append(c);
                }
                else if (c == ' ' && !bQuoted)
                {
                    if (word.Length > 0)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                    }
                }
                else
                {
                    word.Append(c);
                }
            }
            if (bQuoted)
            {
                throw new InvalidDataException(pszWhere + ": unclosed quote");
            }
            if (word.Length > 0)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
