/*
 * Replaces MonoGame's EffectProcessor, whose shader compiler (mgfxc) needs Wine and a Windows
 * compiler. It reads the global parameter declarations of a .fx file and writes a MonoGame effect
 * (MGFX) with those parameters, one technique with one pass, and no shaders: the pass's Apply sets
 * nothing, so whatever shader is bound (SpriteBatch's own) draws as if the effect were absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.ContentPipeline
{
    [ContentProcessor(DisplayName = "Placeholder Effect - PrireBex")]
    public class PlaceholderEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        // [qualifiers] type name [: semantic] [= initialiser], one global statement.
        static readonly Regex Declaration = new Regex(
            @"^(?<qualifiers>((uniform|extern|shared|static|const|volatile)\s+)*)(?<type>\w+)\s+(?<name>\w+)\s*(:\s*(?<semantic>\w+)(\s*\([^)]*\))?\s*)?(=(?<init>.*))?$",
            RegexOptions.Singleline);
        static readonly Regex Number = new Regex(@"(?<![\w.])[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
        static readonly Regex Numeric = new Regex(@"^(?<base>float|half|double|int|uint|bool)(?<rows>[1-4])?(x(?<columns>[1-4]))?$");

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            // Comments and preprocessor lines are not declarations.
            string code = Regex.Replace(input.EffectCode, @"//[^\n]*|/\*.*?\*/|^\s*#[^\n]*", " ", RegexOptions.Singleline | RegexOptions.Multiline);

            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(0); // constant buffers
            writer.Write(0); // shaders

            MemoryStream parameters = new MemoryStream();
            BinaryWriter parameterWriter = new BinaryWriter(parameters);
            int count = 0;
            foreach (string statement in GlobalStatements(code))
            {
                Match m = Declaration.Match(statement);
                if (m.Success && !m.Groups["qualifiers"].Value.Contains("static") && WriteParameter(parameterWriter, m))
                    count++;
            }
            writer.Write(count);
            writer.Write(parameters.ToArray());

            writer.Write(1); // techniques
            writer.Write(NameAfter(code, "technique\\w*", "Technique1"));
            writer.Write(0); // annotations
            writer.Write(1); // passes
            writer.Write(NameAfter(code, "pass", "Pass1"));
            writer.Write(0); // annotations
            writer.Write(-1); // no vertex shader
            writer.Write(-1); // no pixel shader
            writer.Write(false); // no blend state
            writer.Write(false); // no depth-stencil state
            writer.Write(false); // no rasterizer state

            MemoryStream effect = new MemoryStream();
            BinaryWriter effectWriter = new BinaryWriter(effect);
            effectWriter.Write("MGFX".ToCharArray());
            effectWriter.Write((byte)10); // MGFX version
            effectWriter.Write((byte)0); // the OpenGL (DesktopGL) profile
            effectWriter.Write(Hash(body.ToArray())); // the key MonoGame caches effects by
            effectWriter.Write(body.ToArray());
            effectWriter.Write("MGFX".ToCharArray());
            return new CompiledEffectContent(effect.ToArray());
        }

        /// <summary>
        /// Splits the code into its global statements: the text up to a ';' outside braces, or up to
        /// a block's closing brace that no ';' follows (a function, technique or struct).
        /// </summary>
        static string[] GlobalStatements(string code)
        {
            List<string> statements = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (c == '{')
                    depth++;
                else if (c == '}' && --depth == 0 && !code.Substring(i + 1).TrimStart().StartsWith(";"))
                {
                    statements.Add(code.Substring(start, i + 1 - start).Trim());
                    start = i + 1;
                }
                else if (c == ';' && depth == 0)
                {
                    statements.Add(code.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            return statements.ToArray();
        }

        /// <summary>
        /// Writes one parameter in the MGFX layout, or nothing (returning false) when the type is not
        /// a parameter type or is a sampler bound to a texture declared on its own.
        /// </summary>
        static bool WriteParameter(BinaryWriter writer, Match m)
        {
            string type = m.Groups["type"].Value;
            string init = m.Groups["init"].Value;
            EffectParameterClass parameterClass;
            EffectParameterType parameterType;
            int rows = 0, columns = 0;

            Match numeric = Numeric.Match(type);
            if (numeric.Success || type == "matrix" || type == "vector")
            {
                string baseType = numeric.Success ? numeric.Groups["base"].Value : "float";
                parameterType = baseType == "bool" ? EffectParameterType.Bool
                    : baseType.EndsWith("int") ? EffectParameterType.Int32 : EffectParameterType.Single;
                // float3 is one row of three; float4x4 and matrix are four rows of four.
                if (type == "matrix")
                    rows = columns = 4;
                else if (numeric.Groups["columns"].Success)
                {
                    rows = int.Parse(numeric.Groups["rows"].Value);
                    columns = int.Parse(numeric.Groups["columns"].Value);
                }
                else
                {
                    rows = 1;
                    columns = type == "vector" ? 4 : numeric.Groups["rows"].Success ? int.Parse(numeric.Groups["rows"].Value) : 1;
                }
                parameterClass = rows > 1 ? EffectParameterClass.Matrix
                    : columns > 1 ? EffectParameterClass.Vector : EffectParameterClass.Scalar;
            }
            else if (type.StartsWith("texture", StringComparison.OrdinalIgnoreCase)
                || (type.StartsWith("sampler", StringComparison.OrdinalIgnoreCase) && !Regex.IsMatch(init, @"\bTexture\s*=", RegexOptions.IgnoreCase)))
            {
                // A sampler with no texture of its own stands for the texture it samples.
                string dimension = type.ToUpperInvariant().Replace("TEXTURE", "").Replace("SAMPLER", "");
                parameterClass = EffectParameterClass.Object;
                parameterType = dimension == "1D" ? EffectParameterType.Texture1D
                    : dimension == "2D" ? EffectParameterType.Texture2D
                    : dimension == "3D" ? EffectParameterType.Texture3D
                    : dimension == "CUBE" ? EffectParameterType.TextureCube
                    : type.StartsWith("sampler") ? EffectParameterType.Texture2D : EffectParameterType.Texture;
            }
            else
                return false;

            string semantic = m.Groups["semantic"].Value;
            writer.Write((byte)parameterClass);
            writer.Write((byte)parameterType);
            writer.Write(m.Groups["name"].Value);
            writer.Write(semantic == "register" ? "" : semantic);
            writer.Write(0); // annotations
            writer.Write((byte)rows);
            writer.Write((byte)columns);
            writer.Write(0); // array elements
            writer.Write(0); // struct members
            if (parameterClass != EffectParameterClass.Object)
            {
                // The initialiser's numbers, in order, are the default value; the rest stay 0.
                MatchCollection values = Number.Matches(init);
                for (int i = 0; i < rows * columns; i++)
                    writer.Write(i < values.Count ? float.Parse(values[i].Value, CultureInfo.InvariantCulture) : 0f);
            }
            return true;
        }

        static string NameAfter(string code, string keyword, string fallback)
        {
            Match m = Regex.Match(code, @"\b" + keyword + @"\s+(\w+)");
            return m.Success ? m.Groups[1].Value : fallback;
        }

        static int Hash(byte[] data)
        {
            // FNV-1a.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (byte b in data)
                    hash = (hash ^ b) * 16777619;
                return hash;
            }
        }
    }
}
