// Stand-in for the HLSL effect compiler (mgfxc), which needs Wine and can't run here.
// It reads the .fx source only for its declarations and writes a MonoGame OpenGL effect
// (MGFX version 11) with every declared parameter and one technique/pass whose pixel
// shader is a pass-through: the sprite texture (unit 0) times the vertex colour. The
// vertex shader is left to SpriteBatch. Textures are bound to units 1, 2, ... with the
// states of the samplers that name them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace EffectCompiler
{
    [ContentProcessor(DisplayName = "Effect - stand-in (pass-through GL)")]
    public class StandInEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        class Parameter
        {
            public string Name;
            public byte Class;
            public byte Type;
            public byte Rows;
            public byte Columns;
            public int Elements;
            public float[] Defaults;
            public int Offset = -1;
            public int Unit;
            public string Sampler;
        }

        static readonly Regex Declaration = new Regex(
            @"^\s*((?:\w+\s+)*?)(\w+)\s+(\w+)\s*(?:\[\s*(\d+)\s*\])?\s*(?::[\w\s\(\)]*)?(?:=(.*))?$",
            RegexOptions.Singleline);

        static readonly Regex Number = new Regex(@"(?<![\w.])[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?|\btrue\b|\bfalse\b");

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            var parameters = new List<Parameter>();
            var samplers = new Dictionary<string, string>();
            string technique = null;
            string pass = null;
            // Preprocessor lines are blanked rather than run, so #define and #include add or
            // change nothing here. mgfxc preprocesses the source before compiling, so a
            // declaration made through a macro or an included file is missed only in this stub.
            string code = Regex.Replace(input.EffectCode, @"//[^\n]*|/\*.*?\*/|^[ \t]*#[^\n]*", " ", RegexOptions.Singleline | RegexOptions.Multiline);

            foreach (string statement in SplitTopLevel(code))
            {
                int brace = statement.IndexOf('{');
                string head = brace < 0 ? statement : statement.Substring(0, brace);
                string body = brace < 0 ? "" : statement.Substring(brace);
                Match technic = Regex.Match(statement, @"^\s*technique\w*\s+(\w+)[^{]*\{.*?\bpass\s+(\w+)", RegexOptions.Singleline);

                if (technic.Success && technique == null)
                {
                    technique = technic.Groups[1].Value;
                    pass = technic.Groups[2].Value;
                }

                Match m = Declaration.Match(head);

                if (!m.Success || Regex.IsMatch(m.Groups[1].Value, @"\bstatic\b"))
                {
                    continue;
                }

                string type = m.Groups[2].Value.ToLowerInvariant();
                var p = new Parameter { Name = m.Groups[3].Value };
                p.Elements = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0;

                if (type.StartsWith("sampler"))
                {
                    Match texture = Regex.Match(body, @"\bTexture\s*=\s*[<(]?\s*(\w+)", RegexOptions.IgnoreCase);

                    if (texture.Success)
                    {
                        samplers[texture.Groups[1].Value] = body;
                        continue;
                    }

                    // A sampler that names no texture reads the texture set on its unit (the
                    // sprite's for s0); it is still offered as a texture parameter by its name.
                    type = "texture2d";
                    p.Unit = -1;
                }

                if (!SetType(p, type))
                {
                    continue;
                }

                if (p.Type <= 3 && m.Groups[5].Success && p.Elements == 0)
                {
                    // The initializer may be a { ... } list, which the head stops before.
                    MatchCollection values = Number.Matches(statement.Substring(statement.IndexOf('=') + 1));

                    for (int i = 0; i < values.Count && i < p.Defaults.Length; i++)
                    {
                        string v = values[i].Value;
                        p.Defaults[i] = v == "true" ? 1 : v == "false" ? 0 : float.Parse(v, CultureInfo.InvariantCulture);
                    }
                }

                parameters.Add(p);
            }

            byte[] effect = Write(parameters, samplers, technique ?? "Technique1", pass ?? "P0", Path.GetFileName(input.Identity.SourceFilename));
            return new CompiledEffectContent(effect);
        }

        /// <summary>
        /// Cuts the source into top-level statements: up to a ';' or a closing '}' at depth 0.
        /// </summary>
        static List<string> SplitTopLevel(string code)
        {
            var statements = new List<string>();
            int depth = 0;
            int start = 0;

            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                depth += c == '{' ? 1 : c == '}' ? -1 : 0;

                if (depth == 0 && (c == ';' || c == '}'))
                {
                    statements.Add(code.Substring(start, i + 1 - start).TrimEnd(';'));
                    start = i + 1;
                }
            }

            return statements;
        }

        static bool SetType(Parameter p, string type)
        {
            Match m = Regex.Match(type == "matrix" ? "float4x4" : type, @"^(float|half|int|bool)([1-4])?(?:x([1-4]))?$");

            if (m.Success)
            {
                p.Type = (byte)(m.Groups[1].Value == "bool" ? 1 : m.Groups[1].Value == "int" ? 2 : 3);
                p.Rows = (byte)(m.Groups[3].Success ? int.Parse(m.Groups[2].Value) : 1);
                p.Columns = (byte)(m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 1);
                p.Class = (byte)(m.Groups[3].Success ? 2 : m.Groups[2].Success ? 1 : 0);
                p.Defaults = new float[p.Rows * p.Columns];
                return true;
            }

            p.Class = 3;
            p.Type = type == "texture1d" ? (byte)6 : type == "texture3d" ? (byte)8 : type == "texturecube" ? (byte)9 : (byte)7;
            return type.StartsWith("texture");
        }

        static byte[] Write(List<Parameter> parameters, Dictionary<string, string> samplers, string technique, string pass, string file)
        {
            int size = 0;
            int units = 0;
            var glsl = new StringBuilder();

            foreach (Parameter p in parameters)
            {
                if (p.Class < 3)
                {
                    p.Offset = size;
                    size += 16 * (p.Class == 2 ? 4 : 1) * Math.Max(1, p.Elements);
                }
                else if (p.Unit == 0)
                {
                    samplers.TryGetValue(p.Name, out p.Sampler);
                    p.Unit = ++units;
                }
            }

            if (size > 0)
            {
                glsl.Append("uniform vec4 ps_uniforms_vec4[" + size / 16 + "];\n");
            }

            glsl.Append("uniform sampler2D ps_s0;\n");

            foreach (Parameter p in parameters)
            {
                if (p.Unit > 0)
                {
                    glsl.Append("uniform " + SamplerType(p) + " ps_s" + p.Unit + ";\n");
                }
            }

            glsl.Append("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n");
            glsl.Append("void main(){gl_FragColor=texture2D(ps_s0,vTexCoord0.xy)*vFrontColor;}\n");

            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);

            // Constant buffer: every number parameter in its own registers.
            w.Write(size > 0 ? 1 : 0);

            if (size > 0)
            {
                w.Write("ps_uniforms_vec4");
                w.Write((short)size);
                w.Write(parameters.FindAll(p => p.Offset >= 0).Count);

                for (int i = 0; i < parameters.Count; i++)
                {
                    if (parameters[i].Offset >= 0)
                    {
                        w.Write(i);
                        w.Write((ushort)parameters[i].Offset);
                    }
                }
            }

            // One pixel shader.
            byte[] text = Encoding.ASCII.GetBytes(glsl.ToString());
            w.Write(1);
            w.Write(false);
            w.Write(file);
            w.Write("PassThroughPS");
            w.Write(text.Length);
            w.Write(text);
            w.Write((byte)units);

            for (int i = 0; i < parameters.Count; i++)
            {
                Parameter p = parameters[i];

                if (p.Unit > 0)
                {
                    w.Write((byte)(p.Type == 9 ? 1 : p.Type == 8 ? 2 : 0));
                    w.Write((byte)p.Unit);
                    w.Write((byte)p.Unit);
                    WriteSamplerState(w, p.Sampler);
                    w.Write("ps_s" + p.Unit);
                    w.Write((byte)i);
                }
            }

            w.Write((byte)(size > 0 ? 1 : 0));

            if (size > 0)
            {
                w.Write((byte)0);
            }

            w.Write((byte)0);

            // Parameters.
            w.Write(parameters.Count);

            foreach (Parameter p in parameters)
            {
                WriteParameter(w, p, p.Name, p.Elements);
            }

            // One technique with one pass: no vertex shader (SpriteBatch's stays), pixel shader 0.
            w.Write(1);
            w.Write(technique);
            w.Write(0);
            w.Write(1);
            w.Write(pass);
            w.Write(0);
            w.Write(-1);
            w.Write(0);
            w.Write(false);
            w.Write(false);
            w.Write(false);
            w.Flush();

            byte[] body = stream.ToArray();
            var blob = new MemoryStream();
            var b = new BinaryWriter(blob);
            b.Write(Encoding.ASCII.GetBytes("MGFX"));
            b.Write((byte)11);
            b.Write((byte)0);
            b.Write(Key(body));
            b.Write(body);
            b.Write(Encoding.ASCII.GetBytes("MGFX"));
            b.Flush();
            return blob.ToArray();
        }

        static string SamplerType(Parameter p)
        {
            return p.Type == 9 ? "samplerCube" : p.Type == 8 ? "sampler3D" : "sampler2D";
        }

        static void WriteParameter(BinaryWriter w, Parameter p, string name, int elements)
        {
            w.Write(p.Class);
            w.Write(p.Type);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write(p.Class == 3 ? (byte)0 : p.Rows);
            w.Write(p.Class == 3 ? (byte)0 : p.Columns);
            w.Write(elements);

            for (int i = 0; i < elements; i++)
            {
                WriteParameter(w, p, "", 0);
            }

            w.Write(0);

            if (elements == 0 && p.Class < 3)
            {
                foreach (float value in p.Defaults)
                {
                    w.Write(value);
                }
            }
        }

        static void WriteSamplerState(BinaryWriter w, string sampler)
        {
            w.Write(sampler != null);

            if (sampler == null)
            {
                return;
            }

            var states = new Dictionary<string, string>();

            foreach (Match m in Regex.Matches(sampler, @"(\w+)\s*=\s*(\w+)"))
            {
                states[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Value.ToLowerInvariant();
            }

            foreach (string address in new[] { "addressu", "addressv", "addressw" })
            {
                string mode = states.GetValueOrDefault(address, "wrap");
                w.Write((byte)(mode == "clamp" ? 1 : mode == "mirror" ? 2 : mode == "border" ? 3 : 0));
            }

            // Border colour, maximum anisotropy (4), maximum mip level and mip LOD bias are
            // written as fixed values whatever the sampler block sets. mgfxc reads these from the
            // sampler's own states.
            w.Write(0);
            bool minPoint = states.GetValueOrDefault("minfilter", "linear") == "point";
            bool magPoint = states.GetValueOrDefault("magfilter", "linear") == "point";
            bool mipLinear = states.GetValueOrDefault("mipfilter", "linear") == "linear";
            byte filter;

            if (states.ContainsValue("anisotropic"))
            {
                filter = 2;
            }
            else if (minPoint == magPoint)
            {
                filter = (byte)(minPoint ? (mipLinear ? 4 : 1) : (mipLinear ? 0 : 3));
            }
            else
            {
                filter = (byte)(magPoint ? (mipLinear ? 5 : 6) : (mipLinear ? 7 : 8));
            }

            w.Write(filter);
            w.Write(4);
            w.Write(0);
            w.Write(0f);
        }

        /// <summary>
        /// mgfxc's effect key: FNV-1a over the body, then a final mix (signed 32-bit arithmetic).
        /// </summary>
        static int Key(byte[] body)
        {
            int h = unchecked((int)0x811C9DC5);

            unchecked
            {
                foreach (byte c in body)
                {
                    h = (h ^ c) * 16777619;
                }

                h += h << 13;
                h ^= h >> 7;
                h += h << 3;
                h ^= h >> 17;
                h += h << 5;
            }

            return h;
        }
    }
}
