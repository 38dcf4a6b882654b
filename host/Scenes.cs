// The start: the scenes the game loads, built as the scene files would hold them (objects, components, references).
using System;
using System.IO;
using Prinelix;
using Prinelix.Developer;
using Prinelix.Events;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Scenes
    {
        public const int Boot = 0, MainMenu = 1, Intro = 2, World = 3, MapEditor = 4;

        public static void Register()
        {
            SceneManager.RegisterScene(Boot, "Boot", BuildBoot);
            SceneManager.RegisterScene(MainMenu, "MainMenu", BuildMainMenu);
            SceneManager.RegisterScene(Intro, "Intro", BuildWorld);
            SceneManager.RegisterScene(World, "World", BuildWorld);
            SceneManager.RegisterScene(MapEditor, "MapEditor", BuildMapEditor);
        }

        /// <summary>The game's data files (src/Resources, copied next to the start): each is loadable as a TextAsset at its
        /// path under Resources without the extension, as the game's loaders name it.</summary>
        public static void RegisterData()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) return;
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string path = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
                Resources.Register(path, new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
            }
        }

        /// <summary>Scene 0: the managers that live for the whole run, the developer console and the boot sequence.</summary>
        static void BuildBoot()
        {
            var managers = SceneWiring.Create("Managers", null, typeof(DontDestroy), typeof(EventManager), typeof(DeveloperConsole),
                typeof(AudioManager), typeof(Fader), typeof(SoundtrackManager), typeof(LevelLoader), typeof(ControllerFocus));
            SceneWiring.Create("UserInterface", null, typeof(PersistentUserInterfaceProvider));
            SceneWiring.Create("Multiplayer", null, typeof(Renmelia.MultiplayerMng));
            SceneWiring.Create("BootSequence", null, typeof(BootSequence));
        }

        /// <summary>Scene 1: the main menu, its presenters and their views.</summary>
        static void BuildMainMenu()
        {
            SceneWiring.Create("MainMenu", null, typeof(MainMenuPresenter));
        }

        /// <summary>The game scenes: the world with its managers, the sea and the player.</summary>
        static void BuildWorld()
        {
            SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean));
            SceneWiring.Create("World", null, typeof(StrandedWorld), typeof(GameTime), typeof(GameCalendar), typeof(Atmosphere));
        }

        static void BuildMapEditor()
        {
            SceneWiring.Create("Ocean", null, typeof(Ceto.Ocean));
            SceneWiring.Create("MapEditor", null, typeof(LE_LevelEditor.LE_LevelEditorMain));
        }
    }
}
