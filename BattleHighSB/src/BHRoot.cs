/*
 * Sets up the game window, a title-safe rectangle and content managers, then loads shared fonts,
 * textures, effects and sounds into static fields that other screens read directly. LoadContent
 * registers the SpriteBatch as a service before anything else is drawn, because components such as
 * the demo reminder and the game-over screen fetch it by type when they are built. Only after
 * every asset is loaded does it add the splash screen component. A static flag on BHMainMenu later
 * makes Update call Exit, and the Exiting handler stops music and sound instances, drops
 * components and unloads every content manager.
 */
using System;
using System.Collections.Generic;
using BattleHighLibrary;
using BattleHighLibrary.Stages;
using BattleHighLibrary.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighSB.Menu;
using BattleHighSB.Characters;


namespace BattleHighSB
{
    public class BHRoot : Microsoft.Xna.Framework.Game
    {
        /// Used globally accesible storage of colors //
        public static Color TRANS_WHITE = new Color(255, 255, 255, 0);
        /// <summary>
        /// Like TRANS_WHITE above, this colour has zero alpha, so it draws invisibly under
        /// non-premultiplied blending. BHDemoReminder starts from TRANS_WHITE and lerps toward
        /// opaque white to fade in.
        /// </summary>
        public static Color TRANS_BLACK = new Color(0.0f, 0.0f, 0.0f, 0.0f);



        // Self called resource
        public const string UNDEFINED = "undefined";

        public static bool debug = false;

        // Standardized HelperRandom
        public static HelperRandom random = new HelperRandom();

        //GameSaveData
        public static BHSaveLoad GlobalSaveLoad;

        //Window dimsension
        public static Rectangle RECT_GAME_WINDOW = new Rectangle(0, 0, 1280, 720);

        //Player Indices
        public static PlayerIndex ControllingPlayer = PlayerIndex.One;
        public static PlayerIndex SubPlayer = PlayerIndex.One;

        //255 pixel colors
        public static Texture2D pixel;

        /// <summary>
        /// Built in LoadContent as a 1x1 texture filled with black, not loaded from content.
        /// </summary>
        public static Texture2D pixelBlack; 

        //Palette Effect
        public static Effect paletteEffect;

        //Mask effect
        public static Effect maskEffect;


        public static Texture2D[] JiroTempTextures;

        //charLargePortraits
        public static Texture2D[] CharLargePortraits;

                #region PaletteTest
        
        public static float paletteOffset = 0f;

        #endregion

        #region GlobalSoundEffects
        /// <summary>
        /// A struct held in a static field. Callers pass its SFXIntList by ref into BHSFXList's
        /// static helpers, so instances played from any screen land in this one list.
        /// </summary>
        public static BHSFXList GlobalSFXList = new BHSFXList();
        #endregion

        #region TitleSafeArea

        public static Rectangle RECT_TITLE_SAFE;

        #endregion

        #region earlyheavytestwork

        public static Texture2D hitSparkTempTexture;
        public static Texture2D hitSparkTwoTexture;

        public static Texture2D dustTempTexture;

        #endregion

        public static SpriteFont ButtonFont;

        #region FontsGlobal

        public static SpriteFont fontDebug;
        public static SpriteFont fontMedium;
        public static SpriteFont fontLarge;
        #endregion

        #region SamplerStates 

        public static SamplerState DefaultSamplerState;

        public static SamplerState CustomeSamplerState;

        #endregion

        //Content managers for the game CAN BE REFACTORED
        public ContentManager contentAudio;
        /// <summary>
        /// All three managers share the "Content" root with the game's own Content manager, but
        /// each keeps its own cache and is unloaded separately on exit.
        /// </summary>
        public ContentManager contentImage;
        public ContentManager contentModel;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        public GamerServicesComponent gsc;
        private BHSplashScreen splashScreen;

        public BHRoot()
        {
            // The splash video is read by the Video stand-in's reader, registered before any load.
            Video.RegisterReader();


            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = RECT_GAME_WINDOW.Width;
            graphics.PreferredBackBufferHeight = RECT_GAME_WINDOW.Height;
            // Sizes the back buffer to RECT_GAME_WINDOW (1280x720), which screens such as
            // BHGameOver also use as their full-screen draw rectangle.
            graphics.ApplyChanges();

            // Insets 3% on each side and keeps 94% of each dimension, truncated by the int casts:
            // 1280x720 gives X 38, Y 21, width 1203 and height 676.
            RECT_TITLE_SAFE = new Rectangle((int)(RECT_GAME_WINDOW.Width * 0.03f), 
                                            (int)(RECT_GAME_WINDOW.Height * 0.03f), 
                                            (int)(RECT_GAME_WINDOW.Width * 0.94f), 
                                            (int)(RECT_GAME_WINDOW.Height * 0.94f));

            Content.RootDirectory = "Content";


            //Init Content manager--
            contentAudio = new ContentManager(Services, "Content");
            contentImage = new ContentManager(Services, "Content");
            contentModel = new ContentManager(Services, "Content");

            gsc = new GamerServicesComponent(this);

            // BHGameOver checks Guide.IsVisible, which belongs to the gamer services this
            // component runs each frame.
            Components.Add(gsc);

            Exiting += new EventHandler<EventArgs>(BHRoot_Exiting);
        }

        private void BHRoot_Exiting(object sender, EventArgs e)
        {
                // Runs on shutdown. Live sound instances are stopped and disposed before
                // components are cleared and content is unloaded, because unloading disposes the
                // SoundEffects those instances were created from.
                MediaPlayer.Stop();           
         
                BHSFXList.EmptySFXInstanceList(ref GlobalSFXList.SFXIntList);

                Components.Clear();

                Content.Unload();

                contentImage.Unload();
                contentAudio.Unload();
                contentModel.Unload();

                Console.WriteLine("FINISED WITH EXIT");
         }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
           
            GameObserver.ChallengeFont = Content.Load<SpriteFont>("Fonts\\ChallengeFont");

            BHScoreTallier.TallyFont = Content.Load<SpriteFont>("Fonts\\TallyFont");

            ///////////////////////////////////////////////////////////////////////////

            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Registered by its type. BHDemoReminder and BHGameOver look it up with GetService in
            // their constructors, so any built before this line runs would hold null.
            Services.AddService(typeof(SpriteBatch), spriteBatch);

            //Textures
            pixel = Content.Load<Texture2D>("pixel");
            // A 1x1 texture filled with black through SetData; bg is only another name for the
            // same texture.
            pixelBlack = new Texture2D(GraphicsDevice, 1, 1);
            Texture2D bg = pixelBlack;
            bg.SetData<Color>(new[] { Color.Black });



            BHPreMatchLoader.VSSymbol = Content.Load<Texture2D>("Interface\\VSSymbol");
            BHPreMatchLoader.VSSound = Content.Load<SoundEffect>("SFX\\Menu\\VSAlarm");

            BHPauseMenu.PauseBoxTex = Content.Load<Texture2D>("Interface\\PauseMenuBox");
            BHPauseMenu.PauseBoxRect = new Rectangle();
            BHPauseMenu.PauseBoxRect.Width = BHPauseMenu.PauseBoxTex.Width;
            BHPauseMenu.PauseBoxRect.Height = BHPauseMenu.PauseBoxTex.Height;
            // Centres the pause box on the 1280x720 window, then raises it 50 pixels. For example,
            // a 400x300 box lands at X 640-200=440 and Y 360-150-50=160.
            BHPauseMenu.PauseBoxRect.X = RECT_GAME_WINDOW.Center.X - (BHPauseMenu.PauseBoxRect.Width/2);
            BHPauseMenu.PauseBoxRect.Y = RECT_GAME_WINDOW.Center.Y - (BHPauseMenu.PauseBoxRect.Height/2) - 50;


            #region Effects
            //Effects
            paletteEffect = Content.Load<Effect>("Effects\\PaletteEffect");


            maskEffect = Content.Load<Effect>("Effects\\Mask");

            #endregion


            BHStageSelect.StageThumbs = Content.Load<Texture2D>("Stages\\StageThumbsComposite");
            BHStageSelect.Stages = Content.Load<BHStageParameters[]>("Stages\\StageList");


            #region Fonts

            //Fonts
            fontDebug = Content.Load<SpriteFont>("Fonts\\smallFont");
            fontLarge = Content.Load<SpriteFont>("Fonts\\largeFont");
            fontMedium = Content.Load<SpriteFont>("Fonts\\mediumFont");
      

            #endregion

            #region LargePortraits

            
            //temp textures
            //Image must be in the format "NAME_L" where L designatest that it is a LargePortrait

            CharLargePortraits = new Texture2D[(int)CharacterID.Count]; 
            //Jiro
            CharLargePortraits[(int)CharacterID.Jiro] = Content.Load<Texture2D>("Characters\\LargePortraits\\Jiro_L");
            //Bry
            CharLargePortraits[(int)CharacterID.Bry] = Content.Load<Texture2D>("Characters\\LargePortraits\\Bry_L");
            //Arvid
            CharLargePortraits[(int)CharacterID.Arvid] = Content.Load<Texture2D>("Characters\\LargePortraits\\Arvid_L");
            //Mai
            CharLargePortraits[(int)CharacterID.Mai] = Content.Load<Texture2D>("Characters\\LargePortraits\\Mai_L");
            //Khai
            CharLargePortraits[(int)CharacterID.Khai] = Content.Load<Texture2D>("Characters\\LargePortraits\\Khai_L");
            //Ryken
            CharLargePortraits[(int)CharacterID.Ryken] = Content.Load<Texture2D>("Characters\\LargePortraits\\Ryken_L");
            //Shinji
            CharLargePortraits[(int)CharacterID.Shinji] = Content.Load<Texture2D>("Characters\\LargePortraits\\Shinji_L");
            //HW
            CharLargePortraits[(int)CharacterID.HW] = Content.Load<Texture2D>("Characters\\LargePortraits\\HW_L");
            //Hakim
            CharLargePortraits[(int)CharacterID.Hakim] = Content.Load<Texture2D>("Characters\\LargePortraits\\Mai_L");
            //Yang
            CharLargePortraits[(int)CharacterID.Yang] = Content.Load<Texture2D>("Characters\\LargePortraits\\Shinji_L");

            #endregion

            #region CommandLists

            // Has one slot more than there are characters. Index 0 holds the basics sheet, and
            // each character sits at its CharacterID value plus one. Any slot not assigned below
            // stays null.
            BHCommandListViewer.CommandListTextures = new Texture2D[(int)CharacterID.Count + 1];


            BHCommandListViewer.CommandListTextures[(int)CharacterID.Jiro + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Jiro");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.Khai + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Khai");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.Mai + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Mai");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.HW + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Heavyweight");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.Arvid + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Arvid");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.Bry + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Bryan");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.Shinji + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Shinji");
            BHCommandListViewer.CommandListTextures[(int)CharacterID.Ryken + 1] = Content.Load<Texture2D>("Interface\\CommandList\\Ryken");
            BHCommandListViewer.CommandListTextures[0] = Content.Load<Texture2D>("Interface\\CommandList\\Basics");

            #endregion



            // Read through the reader registered in the constructor, then handed to BHSplashScreen
            // through a static method before the splash component itself is created.
            Video splashVideo = Content.Load<Video>("Battle High San Bruno");



            BHSplashScreen.AssignVideo(splashVideo);


            //earlyheavytestwork
            hitSparkTwoTexture = Content.Load<Texture2D>("Effects\\HitParticle2");
            hitSparkTempTexture = Content.Load<Texture2D>("Effects\\HitSparkTest");
            dustTempTexture = Content.Load<Texture2D>("Effects\\dust");

            //Main Menu

            BHMainMenu.backgroundTexture = Content.Load<Texture2D>("Interface\\MainBGNoInk");

            BHMainMenu.backgroundTextureInk = Content.Load<Texture2D>("Interface\\MainBGInk");

            BHMainMenu.gameTitle = Content.Load<Texture2D>("Interface\\Title");

            BHMainMenu.pressStart = Content.Load<Texture2D>("Interface\\PressStart");

            BHMainMenu.selections = Content.Load<Texture2D>("Interface\\MenuSelections");

            BHMainMenu.backgroundMask = Content.Load<Texture2D>("Interface\\FightMask");

            BHWinScreen.winBoxTex = Content.Load<Texture2D>("Interface\\WinQuoteBox");


            // Needs backgroundMask to be loaded first; it binds that texture to the mask effect's
            // MaskTexture parameter.
            maskEffect.Parameters["MaskTexture"].SetValue(BHMainMenu.backgroundMask);


            string _str2load = "Interface\\CharSelectIcons";

            BHCharSelect.CharIcons = new Texture2D[2];

            BHCharSelect.CharIcons[0] = Content.Load<Texture2D>(_str2load);

           BHCharSelect.PlayerIcons = new Texture2D[2] {
                Content.Load<Texture2D>("Interface\\P1Icon"),
                Content.Load<Texture2D>("Interface\\P2Icon") };


           ButtonFont = Content.Load<SpriteFont>("Interface\\PageInstructions\\xboxControllerSpriteFont");

           BHMiniGameSelect.icons = Content.Load<Texture2D>("Interface\\MinigameImages");


            //Audio  

           GlobalSFXList.SFXIntList = new List<SoundEffectInstance>();

           // The live-instance list is created just above, before any component that could add to
           // it by ref exists.
           GlobalSFXList.Buzz = Content.Load<SoundEffect>("SFX\\Menu\\BuzzHeavy");
           GlobalSFXList.MenuClick = Content.Load<SoundEffect>("SFX\\Menu\\MenuClick");
           GlobalSFXList.MenuSelect = Content.Load<SoundEffect>("SFX\\Menu\\MenuSelection");

           // Callers pick these by position; going by the asset names, 0 is a jump, 1 a landing,
           // and 2 and 3 are dashes.
           GlobalSFXList.Jumps = new SoundEffect[4] {

            Content.Load<SoundEffect>("SFX\\Fight\\Jump_One"),
            Content.Load<SoundEffect>("SFX\\Fight\\Land_One"),
            Content.Load<SoundEffect>("SFX\\Fight\\Dash_One"),
            Content.Load<SoundEffect>("SFX\\Fight\\Dash_Two") };



           // Looked up by string key; BHGameOver, for example, reads Attacks["GAMEOVER"]. A key
           // not listed here throws KeyNotFoundException.
           GlobalSFXList.Attacks = new Dictionary<string, SoundEffect>()
            
            {   
                                {"ATK1",    Content.Load<SoundEffect>("SFX\\Fight\\Atk_One")    }  ,
                                {"ATK2",   Content.Load<SoundEffect>("SFX\\Fight\\Atk_Two"  ) }  ,
                                {"ATK3",    Content.Load<SoundEffect>("SFX\\Fight\\Hit_One")   }   ,
                                {"SLAM",    Content.Load<SoundEffect>("SFX\\Fight\\Slam_One")   }   , 
                                {"SuperMove",    Content.Load<SoundEffect>("SFX\\Fight\\SuperMove")},
                                {"KO" , Content.Load<SoundEffect>("SFX\\Fight\\KO")},
                                {"WIN", Content.Load<SoundEffect>("SFX\\Fight\\WIN")},
                                {"GAMEOVER", Content.Load<SoundEffect>("SFX\\Fight\\GAMEOVER")}
            
            };

           // Added only after every static asset above is loaded, so fonts, textures and sounds
           // are already in place when this first component runs.
           splashScreen = new BHSplashScreen(this);
           Components.Add(splashScreen);

           // Stores whatever sampler the device has in slot 0 at this point as the default. The
           // custom sampler is a separate one with point filtering, so scaled textures keep hard
           // pixel edges.
           DefaultSamplerState = GraphicsDevice.SamplerStates[0];

           CustomeSamplerState = new SamplerState();
           CustomeSamplerState.Filter = TextureFilter.Point;


        }



        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (BHMainMenu.exiting)
            {
                // Exit requests shutdown, which raises Exiting and runs BHRoot_Exiting.
                // base.Update still runs for this frame before returning.
                Exit();
                base.Update(gameTime);

                return;
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            base.Draw(gameTime);
        }


    }
}
