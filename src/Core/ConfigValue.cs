using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SensiSync.Core
{
    /// <summary>
    /// Uma configuração dentro de um arquivo do jogo.
    ///
    /// Cada formato tem as suas regras de escrita:
    ///
    ///   Source (Apex):    mouse_sensitivity "2.50"     — o valor pode ir entre
    ///                      aspas mesmo sendo um decimal; a chave não diferencia maiúsculas.
    ///   Source (TF2):     sensitivity 3.000000         — sem aspas.
    ///   KeyValues (Deadlock): "sensitivity" "1.200000" — com aspas nos dois lados.
    ///   INI (Rainbow Six, Valorant): Chave=valor.
    ///   Minecraft:        mouseSensitivity:0.5         — 0.0 a 1.0.
    ///
    /// Quando a chave aparece mais de uma vez no mesmo arquivo, a leitura
    /// usa a última ocorrência e a escrita troca todas.
    /// </summary>
    sealed class ConfigValue
    {
        public string Key { get; }
        public ValueFormat Format { get; }

        /// <summary>
        /// Accepts "3", "3.", ".5", "-1" and exponents such as "1e-3". A leading "+" is not
        /// matched.
        /// </summary>
        const string Number = @"-?(?:\d+(?:\.\d*)?|\.\d+)(?:[eE][-+]?\d+)?";
        readonly Regex pattern;

        public ConfigValue(string key, ValueFormat format)
        {
            Key = key;
            Format = format;
            string k = Regex.Escape(key);
            string p;
            RegexOptions o;
            switch (format)
            {
                case ValueFormat.SourceCfg:
                    // The key must start the line, after optional spaces or tabs, and be followed
                    // by whitespace. So "sensitivity" does not match "zoom_sensitivity" or
                    // "sensitivity2". The opening and closing quotes are each optional.
                    p = @"^(?<pre>[ \t]*" + k + @"[ \t]+\""?)(?<val>" + Number + @")(?<post>\""?)";
                    o = RegexOptions.Multiline | RegexOptions.IgnoreCase;
                    break;
                case ValueFormat.KeyValues:
                    // Key and value must both be quoted, and the key is case-sensitive here.
                    p = @"^(?<pre>[ \t]*""" + k + @"""[ \t]+"")(?<val>" + Number + @")(?<post>"")";
                    o = RegexOptions.Multiline;
                    break;
                case ValueFormat.Ini:
                    // The empty post group means Write keeps everything after the number on that
                    // line.
                    p = @"^(?<pre>[ \t]*" + k + @"[ \t]*=[ \t]*)(?<val>" + Number + @")(?<post>)";
                    o = RegexOptions.Multiline;
                    break;
                case ValueFormat.Colon:
                    // Allows no whitespace around the colon.
                    p = @"^(?<pre>[ \t]*" + k + @":)(?<val>" + Number + @")(?<post>)";
                    o = RegexOptions.Multiline;
                    break;
                default: throw new ArgumentOutOfRangeException("format");
            }
            pattern = new Regex(p, o);
        }

        /// <summary>
        /// The last match wins. It returns null when nothing matches. Parsing uses the invariant
        /// culture, so "2.50" reads the same on a comma-decimal system.
        /// </summary>
        public double? Read(string text)
        {
            Match found = null;
            foreach (Match m in pattern.Matches(text)) found = m;
            double n;
            return found != null && double.TryParse(found.Groups["val"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? (double?)n : null;
        }

        /// <summary>
        /// Only the number is replaced. Indentation, quotes and the rest of the line stay as they
        /// are. It returns false, with text unchanged, when the key is missing in a non-Source
        /// format.
        /// </summary>
        public bool Write(ref string text, double value)
        {
            string formatted = Fmt.Config(value);
            bool found = false;
            text = pattern.Replace(text, m =>
            {
                found = true;
                return m.Groups["pre"].Value + formatted + m.Groups["post"].Value;
            });
            if (found) return true;

            // Chave ainda não existe no arquivo: em arquivos Source ela é
            // acrescentada no fim.
            if (Format != ValueFormat.SourceCfg) return false;
            // The appended line uses the file's existing line ending. The value is always quoted,
            // which the SourceCfg pattern reads back.
            string eol = text.Contains("\r\n") ? "\r\n" : "\n";
            if (text.Length > 0 && !text.EndsWith("\n")) text += eol;
            text += Key + " \"" + formatted + "\"" + eol;
            return true;
        }
    }
}
