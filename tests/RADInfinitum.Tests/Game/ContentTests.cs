/*
 * Checks that the game's content loads. AssetsInSource scans every .cs file under the project's
 * src folder with two regular expressions and collects each asset path written there, with the
 * type it should load as. The test then loads each one through the game's ContentManager by
 * reflection, collecting failures rather than stopping at the first. A second test loads the
 * screen manager's own resources through ResourceHandler and checks a missing name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Resources;
using Xunit;

namespace RADInfinitum.Tests.Game
{
    [Collection("Game")]
    public class ContentTests
    {
        private readonly GameFixture _game;

        public ContentTests(GameFixture game)
        {
            _game = game;
        }

        private static string SourceRoot()
        {
            // Walks up from the test binaries until a folder holds RADInfinitum.csproj; the src
            // folder is found relative to that folder.
            DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "RADInfinitum.csproj")))
                directory = directory.Parent;
            return directory.FullName;
        }

        /// <summary>
        /// Every asset name written in the program's source, with the type it is loaded as:
        /// the Load call's type where there is one, else the type its folder holds.
        /// </summary>
        private static Dictionary<string, Type> AssetsInSource()
        {
            // Keys are either Load type arguments or asset folder names; a folder maps to the type
            // it holds, such as Fonts to SpriteFont.
            Dictionary<string, Type> types = new Dictionary<string, Type>
            {
                { "Texture2D", typeof(Texture2D) }, { "TextureCube", typeof(TextureCube) }, { "SpriteFont", typeof(SpriteFont) },
                { "SoundEffect", typeof(SoundEffect) }, { "Model", typeof(Model) }, { "Effect", typeof(Effect) },
                { "Audio", typeof(SoundEffect) }, { "Fonts", typeof(SpriteFont) }, { "Textures", typeof(Texture2D) },
                { "Messages", typeof(Texture2D) }, { "Models", typeof(Model) }, { "Effects", typeof(Effect) },
            };
            Dictionary<string, Type> assets = new Dictionary<string, Type>();
            // Captures the type argument, the folder and the rest of the path. For example
            // Load<Texture2D>(@"Textures\ship") gives the key "Textures/ship" with type Texture2D.
            Regex load = new Regex(@"Load<(\w+)>\(\s*@?""(\w+)\\\\?(\S+?)""\s*\)");
            // Matches any string starting with a known folder, for asset names held in fields or
            // tables rather than written inside a Load call.
            Regex literal = new Regex(@"@?""(Audio|Fonts|Textures|Messages|Models|Effects)\\\\?([\w-]+)""");
            foreach (string file in Directory.GetFiles(Path.Combine(SourceRoot(), "src"), "*.cs", SearchOption.AllDirectories))
            {
                string code = File.ReadAllText(file);
                foreach (Match match in load.Matches(code))
                    assets[match.Groups[2].Value + "/" + match.Groups[3].Value] = types[match.Groups[1].Value];
                foreach (Match match in literal.Matches(code))
                    if (!assets.ContainsKey(match.Groups[1].Value + "/" + match.Groups[2].Value))
                        assets[match.Groups[1].Value + "/" + match.Groups[2].Value] = types[match.Groups[1].Value];
            }
            return assets;
        }

        [Fact]
        public void EveryAssetTheCodeNamesLoadsAsItsType()
        {
            Dictionary<string, Type> assets = AssetsInSource();
            List<string> failures = new List<string>();
            _game.Run(() =>
            {
                ContentManager content = _game.Game.Content;
                foreach (KeyValuePair<string, Type> asset in assets)
                {
                    try
                    {
                        // Load is generic, so the method is built for each asset's type by
                        // reflection, and the slash is turned back into a backslash for the
                        // content path.
                        object loaded = typeof(ContentManager).GetMethod("Load").MakeGenericMethod(asset.Value).Invoke(content, new object[] { asset.Key.Replace('/', '\\') });
                        if (loaded == null)
                            failures.Add(asset.Key);
                    }
                    catch (Exception e)
                    {
                        // Reflection wraps the loader's exception in TargetInvocationException, so
                        // the inner message is used when there is one.
                        failures.Add(asset.Key + ": " + (e.InnerException ?? e).Message);
                    }
                }
            });

            // More than 130 names guards against the patterns silently finding too few, which
            // would make the empty failure list meaningless.
            Assert.True(assets.Count > 130, "only " + assets.Count + " names found");
            Assert.Empty(failures);
        }

        [Fact]
        public void TheScreenManagersOwnResourcesLoadAndAMissingOneIsNull()
        {
            _game.Run(() =>
            {
                IServiceProvider services = _game.Game.Services;
                Assert.Equal(400, ResourceHandler.Load<Texture2D>(services, "xboxbuttons").Width);
                Assert.Equal(300, ResourceHandler.Load<Texture2D>(services, "pc_keys").Height);
                Assert.Contains('~', ResourceHandler.Load<SpriteFont>(services, "defaultfont").Characters);
                // A name with no resource behind it returns null rather than throwing.
                Assert.Null(ResourceHandler.Load<Texture2D>(services, "no_such_resource"));
            });
        }
    }
}
