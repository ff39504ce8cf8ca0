/*
 * Runs a Sudoku game on the Microsoft.Xna.Framework game loop, driven by touch or mouse, with
 * three screens: a privacy consent gate, an animated menu and the play board. LoadContent reads
 * the saved win count and consent, loads the font, computes the layout and loads a first puzzle.
 * After that, each Update enforces the consent gate, rebuilds the layout when the viewport size
 * changes, advances animations and routes presses to the active screen, and Draw renders that
 * screen. Puzzles come from small fixed tables of givens and solutions that are copied and
 * reshuffled for each game, and the player's entries are checked against the stored solution. The
 * win count and the accepted policy version are kept together in one JSON file under the user's
 * local application data folder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;

namespace SudokuGame
{
    /// <summary>
    /// All state lives in fields of this one game object. The layout fields must be refreshed
    /// through UpdateLayout before any Create or Draw method reads them.
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Shape of the preferences JSON. Both values share one file, so every save reads the file
        /// first and rewrites the whole object, which keeps the other value intact.
        /// </summary>
        private sealed class DesktopPreferencesData
        {
            public int TotalWins { get; set; }
            /// <summary>
            /// Empty means no version was accepted. LoadPrivacyConsent treats any value other than
            /// the current version the same way.
            /// </summary>
            public string AcceptedPrivacyPolicyVersion { get; set; } = string.Empty;
        }

        /// <summary>
        /// Givens of the current puzzle after shuffling, with 0 marking an empty cell.
        /// ResetCurrentPuzzle restores the board from this array.
        /// </summary>
        private int[,] puzzle;
        /// <summary>
        /// Complete answer for the current puzzle. The win test and the wrong-cell marking both
        /// compare against it, so a filling that obeys the rules but differs from it counts neither
        /// as won nor as correct.
        /// </summary>
        private int[,] solution;
        /// <summary>
        /// What the player sees and edits, indexed [row, column] and sized boardSize by boardSize.
        /// </summary>
        private int[,] board;
        /// <summary>
        /// True for given cells; number and Clear presses leave these cells unchanged.
        /// </summary>
        private bool[,] fixedCells;
        /// <summary>
        /// True where a value the player entered differs from the solution; such cells are drawn in
        /// red.
        /// </summary>
        private bool[,] wrongCells;
        /// <summary>
        /// Top and bottom insets in pixels, supplied through SetSafeArea. Every layout calculation
        /// keeps content between them.
        /// </summary>
        private int safeTop;
        private int safeBottom;
        /// <summary>
        /// Seconds spent on the menu or consent screen. It is reset to 0 whenever another screen is
        /// shown, so the staggered button entrance plays again.
        /// </summary>
        private float menuAnimationTime;
        /// <summary>
        /// Vertical bob of the menu title, recomputed each frame as a sine of plus or minus 10
        /// pixels.
        /// </summary>
        private float titleFloatOffset;
        private float menuFade; // 0 = invisible, 1 = fully visible
        private float winModalAnimation; // 0 = hidden, 1 = fully visible
        /// <summary>
        /// Scratch value reused for each cell while the board is drawn; it carries nothing from one
        /// frame to the next.
        /// </summary>
        private Color cellColor;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// A 1x1 white texture, stretched and tinted to draw every solid rectangle, line and light
        /// band.
        /// </summary>
        private Texture2D pixel;
        /// <summary>
        /// Radial falloff sprite, tinted and reused for every glow and halo.
        /// </summary>
        private Texture2D glowTexture;
        /// <summary>
        /// Shared 300x120 rounded shape, stretched to any button size, which distorts its corners.
        /// The textures below are built at their exact drawn sizes instead.
        /// </summary>
        private Texture2D roundedButton;
        /// <summary>
        /// These are rebuilt by the Rebuild methods whenever the layout changes, and ReplaceTexture
        /// disposes the previous texture first.
        /// </summary>
        private Texture2D gameHeaderTexture;
        private Texture2D gameBoardPanelTexture;
        private Texture2D winPanelTexture;
        private Texture2D winActionButtonTexture;
        private Texture2D privacyPanelTexture;
        private Texture2D privacyHeaderTexture;
        private Texture2D privacyViewportTexture;
        private Texture2D privacyBadgeTexture;
        private Texture2D privacyActionButtonTexture;
        private SpriteFont font;
        /// <summary>
        /// Rasterizer with scissor testing enabled. It is used only while drawing the scrolling
        /// policy text, so that rows outside privacyTextViewport are clipped.
        /// </summary>
        private RasterizerState scissorRasterizer;

        /// <summary>
        /// SetDifficulty maps these to board geometry: 4x4 with 2x2 boxes, 6x6 with boxes of 2 rows
        /// by 3 columns, or 9x9 with 3x3 boxes.
        /// </summary>
        private enum Difficulty
        {
            Easy,
            Medium,
            Hard
        }

        /// <summary>
        /// The two footer lines, drawn centered above the bottom inset on every screen by
        /// DrawFooter.
        /// </summary>
        private const string FooterBrandText = "NorteZo by JALMENEX";
        private const string FooterLinkText = "studio.example";
        private const string PreferencesName = "SudokuData";
        private const string WinsPreferenceKey = "TotalWins";
        private const string PrivacyPolicyAcceptedVersionKey = "AcceptedPrivacyPolicyVersion";
        /// <summary>
        /// Stored when the user accepts and compared for exact equality on load. Changing this
        /// value makes every earlier acceptance stale and brings the consent screen back.
        /// </summary>
        private const string PrivacyPolicyVersion = "08-APR-2026";
        private const string PrivacyPolicyTitle = "Privacy Policy";
        private const string PrivacyPolicyEffectiveDate = "Effective Date: 08-APR-2026";
        private const string PrivacyPolicyBadgeText = "Required before play";
        /// <summary>
        /// Passed to the operating system shell by the menu's Privacy Policy button.
        /// </summary>
        private const string PrivacyPolicyUrl = "https://studio.example/PrivacyPolicie/SudokuGame.html";
        /// <summary>
        /// Wrapped to the viewport width by CreatePrivacyLayout. Newline characters split
        /// paragraphs, and blank lines are kept as empty rows.
        /// </summary>
        private const string PrivacyPolicyText =
@"1. Information We Collect
Sudoku Game stores saved progress and win totals on your device. The app also uses Google AdMob to display banner ads. AdMob may receive device identifiers, IP address, approximate location, diagnostics, and ad interaction data as described in Google's privacy documentation.

2. Local Data Storage
The game may save limited data locally on your device to improve your experience, such as:

-Total wins

-Game progress

-Selected difficulty

This gameplay information stays on your device unless you choose to remove the app or clear its data.

3. Internet Usage
An internet connection is not required for core gameplay, but it may be used to load ads and related ad content.

4. Third-Party Advertising
This game uses AdMob, a Google advertising service, to show banner ads. AdMob may use the Advertising ID or similar identifiers to serve and measure ads. Learn more at: https://policies.google.com/privacy

5. Children's Privacy
Sudoku Game is designed for a general audience. If you intend to distribute the app to children, review AdMob's families and child-directed requirements before publishing.

6. Data Security
Gameplay data saved by the app stays on your device unless a third-party ad request sends limited ad-related data as described above.

7. Changes to This Policy
This Privacy Policy may be updated from time to time. Any future updates will be reflected on this page and should be reviewed periodically.

8. Contact
If you have any questions about this Privacy Policy, please contact us at:
Email: info@studio.example
Website: http://studio.example/";
        /// <summary>
        /// Lets the host read the consent state; PrivacyConsentChanged fires after it becomes true.
        /// </summary>
        public bool PrivacyAccepted => privacyAccepted;

        /// <summary>
        /// Raised only from SavePrivacyConsent, after the new version has been written.
        /// </summary>
        public event EventHandler PrivacyConsentChanged;
        /// <summary>
        /// Hard matches the 9x9 defaults below, so LoadContent can load a puzzle without calling
        /// SetDifficulty first.
        /// </summary>
        private Difficulty selectedDifficulty = Difficulty.Hard;
        /// <summary>
        /// Board side and box shape. SetDifficulty keeps the three consistent, and every array,
        /// loop and button count reads them.
        /// </summary>
        private int boardSize = 9;
        private int boxRows = 3;
        private int boxCols = 3;

        /// <summary>
        /// Dark backdrop for the menu and consent screens.
        /// </summary>
        private Color bgColor = new Color(20, 24, 38);
        /// <summary>
        /// Both start empty, so any drawing before InitializeMenuBackground runs iterates over
        /// nothing.
        /// </summary>
        private MenuGlow[] menuGlows = Array.Empty<MenuGlow>();
        private MenuSpark[] menuSparks = Array.Empty<MenuSpark>();

        // UI constants
        private int topBarHeight;    // height reserved for Home row
        /// <summary>
        /// UpdateLayout derives these heights from screen height and reserves them beneath the grid
        /// when it sizes the grid.
        /// </summary>
        private int numberButtonHeight; // height of number buttons
        private int actionButtonHeight; // height of Clear/Reset

        // Adaptive layout
        private int screenWidth;
        private int screenHeight;
        /// <summary>
        /// Board edge in pixels. After UpdateLayout it is always a whole multiple of cellSize.
        /// </summary>
        private int gridSize;
        private int cellSize;
        /// <summary>
        /// Top-left pixel of the grid. Drawing the cells and mapping a pointer to a cell both start
        /// from this point.
        /// </summary>
        private int offsetX;
        private int offsetY;
        /// <summary>
        /// These spacings scale with screen size but never drop below their pixel minimums.
        /// </summary>
        private int sideMargin;
        private int smallSpacing;
        private int mediumSpacing;
        private int largeSpacing;

        /// <summary>
        /// Y coordinate of the number button row, just below the grid.
        /// </summary>
        private int buttonTop;
        /// <summary>
        /// One rectangle per digit; the button at index i enters digit i + 1.
        /// </summary>
        private Rectangle[] numberButtons;
        private Rectangle clearButton;
        private Rectangle resetButton;

        /// <summary>
        /// Menu hit rectangles. playButton is placed at the same spot as easyButton.
        /// </summary>
        private Rectangle playButton;
        private Rectangle exitButton;

        private Rectangle homeButton;
        private Rectangle gameHeaderCard;
        private Rectangle gameBoardPanel;

        /// <summary>
        /// Win modal rectangles in their resting position, set by CreateWinPanelLayout.
        /// </summary>
        private Rectangle winPanel;
        private Rectangle winHomeButton;
        private Rectangle winNextPuzzleButton;
        private Rectangle easyButton;
        private Rectangle mediumButton;
        private Rectangle hardButton;
        private Rectangle privacyMenuButton;
        /// <summary>
        /// Consent screen rectangles, set by CreatePrivacyLayout once the font is loaded.
        /// </summary>
        private Rectangle privacyPanel;
        private Rectangle privacyHeaderBand;
        private Rectangle privacyViewportFrame;
        private Rectangle privacyBadgeRect;
        private Rectangle privacyTextViewport;
        private Rectangle privacyAcceptButton;
        private Rectangle privacyExitButton;

        /// <summary>
        /// Text scales derived from screen width or cell size and clamped to fixed ranges.
        /// </summary>
        private float titleScale;
        private float buttonTextScale;
        private float cellTextScale;
        private int homeButtonWidth;
        private int homeButtonHeight;
        /// <summary>
        /// Footer spacing. footerReservedHeight also includes the bottom inset, and every screen's
        /// layout keeps that band free.
        /// </summary>
        private int footerPadding;
        private int footerLineGap;
        private int footerReservedHeight;
        /// <summary>
        /// Lifetime win count, loaded at start and saved after every new win.
        /// </summary>
        private int totalWins;
        private float footerBrandScale;
        private float footerLinkScale;
        private int winPanelPadding;
        private int privacyPanelPadding;
        private int privacyScrollBarWidth;
        private int privacyLineHeight;
        private float privacyTitleScale;
        private float privacyBodyScale;
        private float privacyHintScale;
        private float privacyButtonTextScale;
        /// <summary>
        /// Pixels of policy text scrolled past the top of the viewport, always kept between 0 and
        /// privacyMaxScroll.
        /// </summary>
        private float privacyScrollOffset;
        private float privacyMaxScroll;
        /// <summary>
        /// Pointer Y and scroll offset captured when a drag begins. Each later move sets the offset
        /// relative to these values rather than adding small steps.
        /// </summary>
        private float privacyTouchStartY;
        private float privacyScrollStartOffset;
        /// <summary>
        /// Mouse state from the previous frame, used to detect press and release edges and wheel
        /// changes.
        /// </summary>
        private MouseState previousMouseState;
        /// <summary>
        /// Id of the touch that is scrolling the policy text, or -1 when no touch is.
        /// </summary>
        private int privacyTouchId = -1;
        private bool privacyMouseDragging;
        private float privacyMouseDragStartY;
        /// <summary>
        /// Wrapped policy text, one entry for each drawn row.
        /// </summary>
        private List<string> privacyPolicyLines = new List<string>();
        private bool privacyAccepted;

        /// <summary>
        /// -1 in both fields means no cell is selected; the number, Clear and highlight logic all
        /// test for this.
        /// </summary>
        private int selectedRow = -1;
        private int selectedCol = -1;

        /// <summary>
        /// Set by CompletePuzzle. While it is true, the win modal is shown and board edits are
        /// blocked.
        /// </summary>
        private bool gameWon;

        /// <summary>
        /// LoadContent overwrites this according to the stored consent.
        /// </summary>
        private GameScreen currentScreen = GameScreen.Menu; // Start with the menu

        /// <summary>
        /// Privacy is the consent gate, shown until the current policy version has been accepted.
        /// </summary>
        private enum GameScreen
        {
            Privacy,
            Menu,
            Playing
        }

        /// <summary>
        /// Shared source for choosing puzzles, shuffling them and placing sparks.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// Creates the graphics manager that provides GraphicsDevice; content assets load from the
        /// Content folder.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        /// <summary>
        /// Returns a new array with the same dimensions and values, so shuffling works on a copy.
        /// </summary>
        private int[,] CloneBoard(int[,] source)
        {
            int rows = source.GetLength(0);
            int cols = source.GetLength(1);
            int[,] copy = new int[rows, cols];

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    copy[r, c] = source[r, c];
                }
            }

            return copy;
        }

        /// <summary>
        /// Allocates fresh all-zero arrays at the current boardSize. Any previous puzzle is
        /// discarded, so a puzzle must be loaded afterwards.
        /// </summary>
        private void InitializeBoardArrays()
        {
            puzzle = new int[boardSize, boardSize];
            solution = new int[boardSize, boardSize];
            board = new int[boardSize, boardSize];
            fixedCells = new bool[boardSize, boardSize];
            wrongCells = new bool[boardSize, boardSize];
        }

        /// <summary>
        /// Switches the board geometry and rebuilds what depends on it, in order: the arrays, then
        /// the layout (cellSize depends on boardSize), then the number buttons. The arrays stay
        /// empty until LoadPuzzle fills them.
        /// </summary>
        private void SetDifficulty(Difficulty difficulty)
        {
            selectedDifficulty = difficulty;
            switch (difficulty)
            {
                case Difficulty.Easy:
                    boardSize = 4;
                    boxRows = 2;
                    boxCols = 2;
                    break;
                case Difficulty.Medium:
                    boardSize = 6;
                    boxRows = 2;
                    boxCols = 3;
                    break;
                // Hard, and any other value, falls back to the 9x9 layout.
                default:
                    boardSize = 9;
                    boxRows = 3;
                    boxCols = 3;
                    break;
            }

            InitializeBoardArrays();
            UpdateLayout();
            CreateNumberButtons();
        }

        /// <summary>
        /// Stacks four menu buttons vertically, centered horizontally and roughly centered in the
        /// space above the footer. On a 1080x1920 screen with no insets, each button is 648 wide at
        /// x 216 and max(56, 120) = 120 tall, and each next button starts 120 + mediumSpacing
        /// lower.
        /// </summary>
        private void CreateMenuButtons()
        {
            int menuButtonWidth = screenWidth * 3 / 5;
            int menuButtonHeight = Math.Max(56, screenHeight / 16);
            int menuButtonGap = menuButtonHeight + mediumSpacing;
            int totalMenuHeight = menuButtonHeight * 4 + mediumSpacing * 3;
            int menuX = (screenWidth - menuButtonWidth) / 2;
            // Takes the larger of two tops. The quarter-screen floor below the top inset leaves
            // room for the title, subtitle and win count drawn above the buttons.
            int menuButtonTop = Math.Max(safeTop + screenHeight / 4, (screenHeight - safeBottom - footerReservedHeight - totalMenuHeight) / 2);

            playButton = new Rectangle(menuX, menuButtonTop, menuButtonWidth, menuButtonHeight);
            easyButton = new Rectangle(menuX, menuButtonTop, menuButtonWidth, menuButtonHeight);
            mediumButton = new Rectangle(menuX, menuButtonTop + menuButtonGap, menuButtonWidth, menuButtonHeight);
            hardButton = new Rectangle(menuX, menuButtonTop + menuButtonGap * 2, menuButtonWidth, menuButtonHeight);
            exitButton = new Rectangle(menuX, menuButtonTop + menuButtonGap * 3, menuButtonWidth, menuButtonHeight);
            // The privacy button is 160 to 240 pixels wide and sits in the top-left corner, just
            // below the top inset.
            int privacyButtonWidth = Math.Min(Math.Max(160, screenWidth / 3), 240);
            int privacyButtonHeight = Math.Max(44, screenHeight / 20);
            privacyMenuButton = new Rectangle(sideMargin, safeTop + mediumSpacing, privacyButtonWidth, privacyButtonHeight);
        }

        /// <summary>
        /// Called by the host with the platform insets. Before LoadContent the font is still null,
        /// so only the values are stored and LoadContent's layout picks them up. After that, a real
        /// change rebuilds the layout and the play-screen rectangles and textures.
        /// </summary>
        public void SetSafeArea(int top, int bottom)
        {
            // Only an actual change triggers the rebuild, because rebuilding recreates GPU
            // textures.
            bool changed = safeTop != top || safeBottom != bottom;
            safeTop = top;
            safeBottom = bottom;

            if (changed && font != null)
            {
                UpdateLayout();
                CreateGameButtons();
            }
        }

        /// <summary>
        /// Creates the folder if needed and returns the JSON file path under the local application
        /// data folder, so load and save can use it directly.
        /// </summary>
        private static string GetDesktopPreferencesPath()
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "NorteZo", "SudokuGame");
            Directory.CreateDirectory(root);
            return Path.Combine(root, "preferences.json");
        }

        /// <summary>
        /// Never throws. A missing file, a read error, invalid JSON or a literal JSON null all
        /// yield the defaults: zero wins and no accepted version.
        /// </summary>
        private DesktopPreferencesData LoadDesktopPreferencesData()
        {
            try
            {
                string path = GetDesktopPreferencesPath();
                if (!File.Exists(path)) return new DesktopPreferencesData();
                string text = File.ReadAllText(path);
                return JsonSerializer.Deserialize<DesktopPreferencesData>(text) ?? new DesktopPreferencesData();
            }
            catch
            {
                return new DesktopPreferencesData();
            }
        }

        /// <summary>
        /// Writes the whole object as indented JSON, replacing the file's previous contents.
        /// </summary>
        private void SaveDesktopPreferencesData(DesktopPreferencesData data)
        {
            try
            {
                string path = GetDesktopPreferencesPath();
                string json = JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(path, json);
            }
            catch
            {
                // On desktop, failed preference saves should not crash the game.
            }
        }

        /// <summary>
        /// Any failure reading the file leaves the count at 0.
        /// </summary>
        private void LoadWins()
        {
            totalWins = LoadDesktopPreferencesData().TotalWins;
        }

        /// <summary>
        /// Reads the file first so the stored consent version is kept when the count is rewritten.
        /// </summary>
        private void SaveWins()
        {
            DesktopPreferencesData data = LoadDesktopPreferencesData();
            data.TotalWins = totalWins;
            SaveDesktopPreferencesData(data);
        }

        /// <summary>
        /// Uses an exact string comparison, so a file written for any other policy version counts
        /// as not accepted.
        /// </summary>
        private void LoadPrivacyConsent()
        {
            privacyAccepted = LoadDesktopPreferencesData().AcceptedPrivacyPolicyVersion == PrivacyPolicyVersion;
        }

        /// <summary>
        /// Marks consent in memory before writing, so the gate lifts even if the save fails. The
        /// event is raised last.
        /// </summary>
        private void SavePrivacyConsent()
        {
            privacyAccepted = true;
            DesktopPreferencesData data = LoadDesktopPreferencesData();
            data.AcceptedPrivacyPolicyVersion = PrivacyPolicyVersion;
            SaveDesktopPreferencesData(data);
            PrivacyConsentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hands the policy address to the operating system shell. If that throws, the in-app
        /// consent screen is shown instead.
        /// </summary>
        private void OpenPrivacyPolicyUrl()
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = PrivacyPolicyUrl,
                    UseShellExecute = true
                });
            }
            catch
            {
                currentScreen = GameScreen.Privacy;
            }
        }

        /// <summary>
        /// Runs at the start of every Update. Without consent, any screen is replaced by the
        /// consent screen, and the cell selection and menu animation values are reset. With
        /// consent, or when the consent screen is already showing, nothing changes.
        /// </summary>
        private void EnforcePrivacyGate()
        {
            if (privacyAccepted || currentScreen == GameScreen.Privacy) return;
            currentScreen = GameScreen.Privacy;
            selectedRow = -1;
            selectedCol = -1;
            menuAnimationTime = 0f;
            menuFade = 0f;
            titleFloatOffset = 0f;
        }

        /// <summary>
        /// Lays out the play-screen header card with the Home button at its left and a padded panel
        /// behind the grid, then rebuilds their textures and the win modal. It reads offsetX,
        /// offsetY, gridSize and the spacings, so UpdateLayout must run first.
        /// </summary>
        private void CreateGameButtons()
        {
            int headerY = safeTop + smallSpacing;
            int headerHeight = Math.Max(screenHeight / 12, homeButtonHeight + mediumSpacing * 2);
            gameHeaderCard = new Rectangle(sideMargin, headerY, screenWidth - sideMargin * 2, headerHeight);
            // The Home button's width is the smaller of a third of the screen and half the header
            // card.
            homeButton = new Rectangle(gameHeaderCard.X + mediumSpacing, gameHeaderCard.Y + (gameHeaderCard.Height - homeButtonHeight) / 2, Math.Min(screenWidth / 3, gameHeaderCard.Width / 2), homeButtonHeight);
            int panelPadding = Math.Max(10, mediumSpacing);
            gameBoardPanel = new Rectangle(offsetX - panelPadding, offsetY - panelPadding, gridSize + panelPadding * 2, gridSize + panelPadding * 2);
            RebuildGameScreenTextures();
            CreateWinPanelLayout();
        }
        /// <summary>
        /// Splits the full screen width evenly among the digit buttons using integer division, e.g.
        /// 1080 / 9 = 120 each. Any leftover pixels at the right edge belong to no button. Clear
        /// and Reset share the row below, each taking half the width.
        /// </summary>
        private void CreateNumberButtons()
        {
            buttonTop = offsetY + gridSize + mediumSpacing;
            numberButtons = new Rectangle[boardSize];
            int buttonWidth = screenWidth / boardSize;
            for (int i = 0; i < boardSize; i++)
                numberButtons[i] = new Rectangle(i * buttonWidth, buttonTop, buttonWidth, numberButtonHeight);

            int actionY = buttonTop + numberButtonHeight + smallSpacing;
            clearButton = new Rectangle(0, actionY, screenWidth / 2, actionButtonHeight);
            resetButton = new Rectangle(screenWidth / 2, actionY, screenWidth / 2, actionButtonHeight);
        }

        protected override void Initialize() => base.Initialize();

        /// <summary>
        /// The order matters. Saved data must load before the first screen is chosen, the pixel and
        /// glow textures before anything draws, and the font before UpdateLayout: while the font is
        /// null, CreatePrivacyLayout returns early and the footer height is only estimated.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            LoadWins();
            LoadPrivacyConsent();
            roundedButton = CreateRoundedRectangle(300, 120, 28, Color.White);
            scissorRasterizer = new RasterizerState { ScissorTestEnable = true };
            pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
            glowTexture = CreateGlowTexture(256);
            font = Content.Load<SpriteFont>("DefaultFont");
            UpdateLayout();
            // The arrays are still null here, so LoadPuzzle allocates them at the default 9x9
            // size.
            LoadPuzzle();
            CreateNumberButtons();
            CreateMenuButtons();
            CreateGameButtons();
            // Consent that is missing or for an older version opens the consent screen first.
            currentScreen = privacyAccepted ? GameScreen.Menu : GameScreen.Privacy;
        }

        /// <summary>
        /// Recomputes every size from the current viewport and insets, then rebuilds the menu,
        /// number button and consent rectangles and the menu background. It does not rebuild the
        /// header card or win modal, so callers follow it with CreateGameButtons.
        /// </summary>
        private void UpdateLayout()
        {
            screenWidth = GraphicsDevice.Viewport.Width;
            screenHeight = GraphicsDevice.Viewport.Height;

            sideMargin = Math.Max(8, screenWidth / 30);
            smallSpacing = Math.Max(6, screenHeight / 140);
            mediumSpacing = Math.Max(10, screenHeight / 80);
            largeSpacing = Math.Max(16, screenHeight / 40);
            numberButtonHeight = screenHeight / 15;
            actionButtonHeight = screenHeight / 14;
            homeButtonWidth = screenWidth / 3;
            homeButtonHeight = screenHeight / 18;
            topBarHeight = Math.Max(screenHeight / 12, homeButtonHeight + mediumSpacing * 2);
            footerPadding = Math.Max(10, screenHeight / 55);
            footerLineGap = Math.Max(3, screenHeight / 220);
            footerBrandScale = Math.Min(0.55f, Math.Max(0.38f, screenWidth / 980f));
            footerLinkScale = footerBrandScale * 0.88f;
            winPanelPadding = Math.Max(18, screenWidth / 22);
            // Until the font is loaded, a sixteenth of the screen height is used as the height of
            // the two footer lines.
            int footerTextHeight = font != null
                ? (int)(font.LineSpacing * footerBrandScale + font.LineSpacing * footerLinkScale + footerLineGap)
                : screenHeight / 16;
            footerReservedHeight = safeBottom + footerPadding + footerTextHeight;

            // Vertical space kept below the grid: the digit row, the action row, their gaps and
            // the footer.
            int reservedHeight = numberButtonHeight + smallSpacing + actionButtonHeight + mediumSpacing + footerReservedHeight;
            int availableWidth = screenWidth - sideMargin * 2;
            int availableHeight = screenHeight - safeTop - safeBottom - topBarHeight - reservedHeight - largeSpacing * 2;
            // The grid is square and limited by whichever of width or height is tighter.
            gridSize = Math.Min(availableWidth, availableHeight);
            // Rounded down to whole cells so the grid is exactly boardSize cells across. For
            // example, 1000 available pixels and 9 cells give cellSize 111 and gridSize 999.
            cellSize = gridSize / boardSize;
            gridSize = cellSize * boardSize;
            offsetY = safeTop + topBarHeight + mediumSpacing;
            offsetX = (screenWidth - gridSize) / 2;

            titleScale = Math.Min(1.8f, Math.Max(1.0f, screenWidth / 420f));
            buttonTextScale = Math.Min(1.0f, Math.Max(0.65f, screenWidth / 620f));
            // The digit scale follows cell size: a 70-pixel cell gives 1.0, and smaller cells
            // shrink the text down to no less than 0.7.
            cellTextScale = Math.Min(1.0f, Math.Max(0.7f, cellSize / 70f));

            CreateNumberButtons();
            CreateMenuButtons();
            CreatePrivacyLayout();
            InitializeMenuBackground();
        }

        /// <summary>
        /// Builds the consent screen from the bottom up. The Exit and Accept buttons sit above the
        /// footer, the panel fills the space from the top inset down to the buttons, and a header
        /// band and badge go at the panel's top. The scrolling text viewport takes what remains
        /// below the title, date and hint rows. Text heights need the font, so nothing happens
        /// until LoadContent has loaded it.
        /// </summary>
        private void CreatePrivacyLayout()
        {
            if (font == null) return;

            privacyPanelPadding = Math.Max(16, screenWidth / 24);
            privacyScrollBarWidth = Math.Max(6, screenWidth / 90);
            privacyTitleScale = Math.Min(0.95f, Math.Max(0.7f, screenWidth / 700f));
            privacyBodyScale = Math.Min(0.58f, Math.Max(0.4f, screenWidth / 1100f));
            privacyHintScale = privacyBodyScale * 0.85f;
            privacyButtonTextScale = Math.Min(0.82f, Math.Max(0.55f, screenWidth / 900f));
            // Fixed row height for the policy text, at least 1 pixel, so every row advances the
            // text and the scroll range.
            privacyLineHeight = Math.Max(1, (int)Math.Ceiling(font.LineSpacing * privacyBodyScale));

            int buttonHeight = Math.Max(60, screenHeight / 14);
            int buttonGap = mediumSpacing;
            int buttonTop = screenHeight - safeBottom - footerReservedHeight - buttonHeight - mediumSpacing;
            int buttonWidth = (screenWidth - sideMargin * 2 - buttonGap) / 2;
            privacyExitButton = new Rectangle(sideMargin, buttonTop, buttonWidth, buttonHeight);
            privacyAcceptButton = new Rectangle(privacyExitButton.Right + buttonGap, buttonTop, buttonWidth, buttonHeight);

            int panelTop = safeTop + mediumSpacing;
            int panelBottomLimit = privacyAcceptButton.Y - mediumSpacing;
            // The panel is at least 180 pixels tall even if the buttons leave less room.
            privacyPanel = new Rectangle(sideMargin, panelTop, screenWidth - sideMargin * 2, Math.Max(180, panelBottomLimit - panelTop));

            int titleHeight = (int)Math.Ceiling(font.LineSpacing * privacyTitleScale);
            int bodyHeight = (int)Math.Ceiling(font.LineSpacing * privacyBodyScale);
            int hintHeight = (int)Math.Ceiling(font.LineSpacing * privacyHintScale);
            privacyHeaderBand = new Rectangle(
                privacyPanel.X + privacyPanelPadding / 2,
                privacyPanel.Y + privacyPanelPadding / 2,
                privacyPanel.Width - privacyPanelPadding,
                Math.Max(84, privacyPanel.Height / 6));

            // The text starts below the padding, the title, date and hint rows and their gaps,
            // matching where DrawPrivacyScreen places those rows.
            int contentTop = privacyPanel.Y + privacyPanelPadding + titleHeight + mediumSpacing + bodyHeight + smallSpacing + hintHeight + mediumSpacing;
            int contentBottom = privacyPanel.Bottom - privacyPanelPadding;
            int viewportHeight = contentBottom - contentTop;
            privacyTextViewport = new Rectangle(
                privacyPanel.X + privacyPanelPadding,
                contentTop,
                privacyPanel.Width - privacyPanelPadding * 2 - privacyScrollBarWidth - smallSpacing,
                Math.Max(80, viewportHeight));
            // The frame extends beyond the viewport on the right to enclose the scrollbar track
            // drawn there.
            privacyViewportFrame = new Rectangle(
                privacyTextViewport.X - smallSpacing,
                privacyTextViewport.Y - mediumSpacing,
                privacyTextViewport.Width + privacyScrollBarWidth + smallSpacing * 3,
                privacyTextViewport.Height + mediumSpacing * 2);
            // Uses the same badge text scale as DrawPrivacyScreen, capped at 0.44, so the badge is
            // sized to its label.
            float badgeTextWidth = font.MeasureString(PrivacyPolicyBadgeText).X * Math.Min(privacyHintScale * 0.95f, 0.44f);
            int badgeHeight = Math.Max(28, (int)(font.MeasureString(PrivacyPolicyBadgeText).Y * Math.Min(privacyHintScale * 0.95f, 0.44f)) + mediumSpacing);
            privacyBadgeRect = new Rectangle(
                privacyHeaderBand.Right - (int)badgeTextWidth - privacyPanelPadding,
                privacyHeaderBand.Y + mediumSpacing,
                (int)badgeTextWidth + privacyPanelPadding,
                badgeHeight);

            // Rewrapped on every layout change, because the viewport width changes with the
            // screen.
            privacyPolicyLines = WrapText(PrivacyPolicyText, privacyBodyScale, privacyTextViewport.Width);
            // The scroll range is the total text height minus the visible height, and 0 when all
            // text fits. For example, 60 rows of 20 pixels in a 500-pixel viewport give a range of
            // 700.
            privacyMaxScroll = Math.Max(0f, privacyPolicyLines.Count * privacyLineHeight - privacyTextViewport.Height);
            // Keeps the current position valid after a resize shortens the scroll range.
            privacyScrollOffset = MathHelper.Clamp(privacyScrollOffset, 0f, privacyMaxScroll);
            RebuildPrivacyTextures();
        }

        /// <summary>
        /// Greedy word wrap at the given scale: words are added to a line while its measured width
        /// fits within maxWidth. A word too wide on its own still gets a line to itself instead of
        /// being split. Runs of spaces collapse to one, and each blank or whitespace-only input
        /// line becomes an empty entry.
        /// </summary>
        private List<string> WrapText(string text, float scale, int maxWidth)
        {
            List<string> lines = new List<string>();
            string[] paragraphs = text.Replace("\r", string.Empty).Split('\n');

            foreach (string paragraph in paragraphs)
            {
                if (string.IsNullOrWhiteSpace(paragraph))
                {
                    lines.Add(string.Empty);
                    continue;
                }

                string[] words = paragraph.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string currentLine = string.Empty;

                foreach (string word in words)
                {
                    string testLine = string.IsNullOrEmpty(currentLine) ? word : currentLine + " " + word;
                    // The empty-line test accepts a line's first word regardless of width, so an
                    // over-wide word is placed instead of pushing out an empty line.
                    if (font.MeasureString(testLine).X * scale <= maxWidth || string.IsNullOrEmpty(currentLine))
                    {
                        currentLine = testLine;
                    }
                    else
                    {
                        lines.Add(currentLine);
                        currentLine = word;
                    }
                }

                if (!string.IsNullOrEmpty(currentLine))
                    lines.Add(currentLine);
            }

            return lines;
        }

        /// <summary>
        /// The board counts as won only when every cell equals the stored solution; empty cells or
        /// any other valid filling fail.
        /// </summary>
        private bool IsBoardSolved()
        {
            for (int r = 0; r < boardSize; r++)
                for (int c = 0; c < boardSize; c++)
                    if (board[r, c] != solution[r, c]) return false;
            return true;
        }

        private void GenerateTestBoard()
        {
            board[0, 0] = 5; board[1, 1] = 3; board[2, 2] = 7;
            board[0, 4] = 6; board[4, 4] = 1; board[8, 8] = 9;
            for (int r = 0; r < boardSize; r++)
                for (int c = 0; c < boardSize; c++)
                    if (board[r, c] != 0) fixedCells[r, c] = true;
        }

        /// <summary>
        /// Makes sure the arrays match boardSize, fills them with a new shuffled puzzle for the
        /// selected difficulty, and clears the win state, the modal animation and the selection.
        /// Callers that change difficulty must run SetDifficulty first so that boardSize and the
        /// arrays agree.
        /// </summary>
        private void LoadPuzzle()
        {
            if (puzzle == null || puzzle.GetLength(0) != boardSize || puzzle.GetLength(1) != boardSize)
            {
                InitializeBoardArrays();
            }

            switch (selectedDifficulty)
            {
                case Difficulty.Easy: LoadEasyPuzzle(); break;
                case Difficulty.Medium: LoadMediumPuzzle(); break;
                case Difficulty.Hard: LoadHardPuzzle(); break;
            }

            gameWon = false;
            winModalAnimation = 0f;
            selectedRow = -1;
            selectedCol = -1;
        }

        /// <summary>
        /// Randomizes a puzzle while keeping it valid. First, digits are relabeled through one
        /// random permutation, applied identically to the givens and the solution; zeros stay
        /// empty. Then, within each horizontal band of boxRows rows, two random rows are swapped,
        /// and within each vertical stack of boxCols columns, two random columns. The two indices
        /// may be equal, which leaves that band or stack unchanged. For a 6x6 board with 2x3 boxes,
        /// the bands are rows 0-1, 2-3 and 4-5, and the stacks are columns 0-2 and 3-5.
        /// </summary>
        private void ShufflePuzzle(int[,] puzzleData, int[,] solutionData)
        {
            int[] values = Enumerable.Range(1, boardSize).OrderBy(x => random.Next()).ToArray();

            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    // values[d - 1] is the new label for digit d. With the permutation {3, 1, 2},
                    // digit 1 becomes 3 and digit 3 becomes 2.
                    if (puzzleData[r, c] != 0) puzzleData[r, c] = values[puzzleData[r, c] - 1];
                    // Solution cells are never 0, so the index is always in range.
                    solutionData[r, c] = values[solutionData[r, c] - 1];
                }
            }

            int rowBlocks = boardSize / boxRows;
            for (int b = 0; b < rowBlocks; b++)
            {
                int r1 = b * boxRows + random.Next(boxRows);
                int r2 = b * boxRows + random.Next(boxRows);
                // The same swap is applied to both arrays so that the solution keeps matching the
                // givens.
                SwapRows(puzzleData, r1, r2);
                SwapRows(solutionData, r1, r2);
            }

            int colBlocks = boardSize / boxCols;
            for (int b = 0; b < colBlocks; b++)
            {
                int c1 = b * boxCols + random.Next(boxCols);
                int c2 = b * boxCols + random.Next(boxCols);
                SwapCols(puzzleData, c1, c2);
                SwapCols(solutionData, c1, c2);
            }
        }

        /// <summary>
        /// Swaps two whole rows in place across boardSize columns; equal indices leave the row as
        /// it was.
        /// </summary>
        private void SwapRows(int[,] boardData, int r1, int r2)
        {
            for (int c = 0; c < boardSize; c++)
            {
                int temp = boardData[r1, c];
                boardData[r1, c] = boardData[r2, c];
                boardData[r2, c] = temp;
            }
        }

        /// <summary>
        /// Column counterpart of SwapRows, swapping in place across boardSize rows.
        /// </summary>
        private void SwapCols(int[,] boardData, int c1, int c2)
        {
            for (int r = 0; r < boardSize; r++)
            {
                int temp = boardData[r, c1];
                boardData[r, c1] = boardData[r, c2];
                boardData[r, c2] = temp;
            }
        }

        /// <summary>
        /// Restores the board to the current puzzle's givens without reshuffling. It clears the
        /// player's entries, the error marks, the selection and the win state, and leaves totalWins
        /// unchanged.
        /// </summary>
        private void ResetCurrentPuzzle()
        {
            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    board[r, c] = puzzle[r, c];
                    fixedCells[r, c] = puzzle[r, c] != 0;
                    wrongCells[r, c] = false;
                }
            }

            selectedRow = -1;
            selectedCol = -1;
            gameWon = false;
            winModalAnimation = 0f;
        }

        /// <summary>
        /// Returns true when num appears nowhere else in the cell's row, column or box; the cell
        /// itself is skipped, so its own value does not count. The box origin rounds down to a
        /// multiple of the box size: on a 9x9 board, row 7, column 4 gives the box corner (6, 3).
        /// </summary>
        private bool IsValidMove(int row, int col, int num)
        {
            for (int c = 0; c < boardSize; c++) if (c != col && board[row, c] == num) return false;
            for (int r = 0; r < boardSize; r++) if (r != row && board[r, col] == num) return false;

            int br = (row / boxRows) * boxRows;
            int bc = (col / boxCols) * boxCols;
            for (int r = br; r < br + boxRows; r++)
                for (int c = bc; c < bc + boxCols; c++)
                    if ((r != row || c != col) && board[r, c] == num) return false;

            return true;
        }

        /// <summary>
        /// Rule-based completeness check: every cell is filled and each value is unique in its row,
        /// column and box. Each cell is blanked while it is checked and restored before the next
        /// step, so the board ends unchanged.
        /// </summary>
        private bool IsBoardCompleteAndValid()
        {
            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    int num = board[r, c];
                    if (num == 0) return false;
                    board[r, c] = 0;
                    bool valid = IsValidMove(r, c, num);
                    board[r, c] = num;
                    if (!valid) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a solid texture whose four corners are cut to quarter circles of the given
        /// radius; pixels outside them are transparent. For 300x120 with radius 28, pixel (0,0)
        /// lies about 39.6 pixels from the corner center (28, 28), so it is cleared. Each call
        /// creates a GPU texture, so callers keep the result and dispose of it through
        /// ReplaceTexture.
        /// </summary>
        private Texture2D CreateRoundedRectangle(int width, int height, int radius, Color color)
        {
            Texture2D texture = new Texture2D(GraphicsDevice, width, height);
            Color[] data = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool isInside = true;
                    if (x < radius && y < radius) isInside = Vector2.Distance(new Vector2(x, y), new Vector2(radius, radius)) <= radius;
                    else if (x >= width - radius && y < radius) isInside = Vector2.Distance(new Vector2(x, y), new Vector2(width - radius - 1, radius)) <= radius;
                    else if (x < radius && y >= height - radius) isInside = Vector2.Distance(new Vector2(x, y), new Vector2(radius, height - radius - 1)) <= radius;
                    else if (x >= width - radius && y >= height - radius) isInside = Vector2.Distance(new Vector2(x, y), new Vector2(width - radius - 1, height - radius - 1)) <= radius;

                    data[y * width + x] = isInside ? color : Color.Transparent;
                }
            }
            texture.SetData(data);
            return texture;
        }

        /// <summary>
        /// Creates a square white sprite whose alpha falls from the center outward as (1 - d)^3.2,
        /// where d is the distance divided by the radius; alpha reaches 0 at the rim. Halfway out,
        /// 0.5^3.2 is about 0.109, giving an alpha of about 27 out of 255.
        /// </summary>
        private Texture2D CreateGlowTexture(int diameter)
        {
            Texture2D glow = new Texture2D(GraphicsDevice, diameter, diameter);
            Color[] data = new Color[diameter * diameter];
            float radius = diameter / 2f;
            Vector2 center = new Vector2(radius - 0.5f, radius - 0.5f);

            for (int y = 0; y < diameter; y++)
            {
                for (int x = 0; x < diameter; x++)
                {
                    float normalized = Vector2.Distance(new Vector2(x, y), center) / radius;
                    float alpha = MathHelper.Clamp(1f - normalized, 0f, 1f);
                    // Squaring and then raising to the power 1.6 gives a combined exponent of 3.2.
                    alpha *= alpha;
                    alpha = (float)Math.Pow(alpha, 1.6f);
                    data[y * diameter + x] = new Color((byte)255, (byte)255, (byte)255, (byte)(alpha * 255));
                }
            }

            glow.SetData(data);
            return glow;
        }

        /// <summary>
        /// Disposes of the old texture before storing the new one, so rebuilding on every resize
        /// does not keep old GPU textures alive.
        /// </summary>
        private void ReplaceTexture(ref Texture2D target, Texture2D replacement)
        {
            target?.Dispose();
            target = replacement;
        }

        /// <summary>
        /// Rebuilds the consent screen's rounded textures at their exact rectangle sizes, and is
        /// skipped until a non-empty panel exists. Each corner radius is a fraction of its
        /// rectangle clamped to a fixed range; a 1000-pixel-wide panel gives max(26, min(42, 62)) =
        /// 42.
        /// </summary>
        private void RebuildPrivacyTextures()
        {
            if (privacyPanel.Width <= 0 || privacyPanel.Height <= 0) return;

            int panelCorner = Math.Max(26, Math.Min(42, privacyPanel.Width / 16));
            int headerCorner = Math.Max(18, Math.Min(30, privacyHeaderBand.Height / 2));
            int viewportCorner = Math.Max(18, Math.Min(28, privacyViewportFrame.Height / 10));
            int badgeCorner = Math.Max(14, Math.Min(22, privacyBadgeRect.Height / 2));
            int buttonCorner = Math.Max(18, Math.Min(28, privacyAcceptButton.Height / 2));

            ReplaceTexture(ref privacyPanelTexture, CreateRoundedRectangle(privacyPanel.Width, privacyPanel.Height, panelCorner, Color.White));
            ReplaceTexture(ref privacyHeaderTexture, CreateRoundedRectangle(privacyHeaderBand.Width, privacyHeaderBand.Height, headerCorner, Color.White));
            ReplaceTexture(ref privacyViewportTexture, CreateRoundedRectangle(privacyViewportFrame.Width, privacyViewportFrame.Height, viewportCorner, Color.White));
            ReplaceTexture(ref privacyBadgeTexture, CreateRoundedRectangle(privacyBadgeRect.Width, privacyBadgeRect.Height, badgeCorner, Color.White));
            // Exit and Accept are the same size, so one texture serves both.
            ReplaceTexture(ref privacyActionButtonTexture, CreateRoundedRectangle(privacyAcceptButton.Width, privacyAcceptButton.Height, buttonCorner, Color.White));
        }

        /// <summary>
        /// Builds the play-screen header card and board panel textures the same way, and is skipped
        /// while either rectangle is empty.
        /// </summary>
        private void RebuildGameScreenTextures()
        {
            if (gameHeaderCard.Width <= 0 || gameHeaderCard.Height <= 0 ||
                gameBoardPanel.Width <= 0 || gameBoardPanel.Height <= 0) return;

            int headerCorner = Math.Max(18, Math.Min(28, gameHeaderCard.Height / 3));
            int boardCorner = Math.Max(22, Math.Min(36, gameBoardPanel.Width / 16));

            ReplaceTexture(ref gameHeaderTexture, CreateRoundedRectangle(gameHeaderCard.Width, gameHeaderCard.Height, headerCorner, Color.White));
            ReplaceTexture(ref gameBoardPanelTexture, CreateRoundedRectangle(gameBoardPanel.Width, gameBoardPanel.Height, boardCorner, Color.White));
        }

        /// <summary>
        /// Sizes the win modal from the heights of its text rows, stats block and buttons. The
        /// height is clamped to at least 260 pixels and at most the space above the footer, or 260
        /// if that space is smaller. The panel is centered in the usable band, but its top is never
        /// less than two large spacings below the top inset. The text scales match those in
        /// DrawWinModal, so the content fits.
        /// </summary>
        private void CreateWinPanelLayout()
        {
            float titleTextScale = Math.Min(0.78f, buttonTextScale * 0.95f);
            float subtitleScale = Math.Min(0.42f, buttonTextScale * 0.58f);
            float headingScale = Math.Min(0.4f, buttonTextScale * 0.55f);
            float valueScale = Math.Min(1.0f, titleTextScale * 1.2f);

            // Fixed fallback heights apply while the font is null.
            int titleHeight = font != null ? (int)Math.Ceiling(font.LineSpacing * titleTextScale) : 28;
            int subtitleHeight = font != null ? (int)Math.Ceiling(font.LineSpacing * subtitleScale) : 16;
            int headingHeight = font != null ? (int)Math.Ceiling(font.LineSpacing * headingScale) : 14;
            int valueHeight = font != null ? (int)Math.Ceiling(font.LineSpacing * valueScale) : 34;

            int panelWidth = Math.Min(screenWidth - sideMargin * 2, 520);
            // Buttons are 52 to 72 pixels tall and follow the action button height within that
            // range.
            int buttonHeight = Math.Max(52, Math.Min(actionButtonHeight, 72));
            int statsHeight = Math.Max(86, headingHeight + valueHeight + mediumSpacing * 2);
            int panelHeight = winPanelPadding * 2 + titleHeight + smallSpacing + subtitleHeight + mediumSpacing + statsHeight + largeSpacing + buttonHeight;

            // Keep the modal inside the safe visible area and above the reserved footer band.
            int availableWidth = screenWidth;
            int availableHeight = screenHeight - safeTop - safeBottom - footerReservedHeight - largeSpacing * 3;
            int minimumPanelHeight = 260;
            int maxPanelHeight = Math.Max(minimumPanelHeight, availableHeight);
            int clampedHeight = Math.Min(Math.Max(minimumPanelHeight, panelHeight), maxPanelHeight);
            // Centered horizontally on the full screen width.
            int panelX = (availableWidth - panelWidth) / 2;
            int usableTop = safeTop;
            int usableBottom = screenHeight - safeBottom - footerReservedHeight;
            int centeredY = Math.Max(safeTop + largeSpacing * 2, usableTop + (usableBottom - usableTop - clampedHeight) / 2);
            winPanel = new Rectangle(panelX, centeredY, panelWidth, clampedHeight);

            int buttonGap = mediumSpacing;
            // Two equal buttons split the inner width, with one gap between them.
            int buttonW = (winPanel.Width - winPanelPadding * 2 - buttonGap) / 2;
            int buttonY = winPanel.Bottom - winPanelPadding - buttonHeight;

            winHomeButton = new Rectangle(winPanel.X + winPanelPadding, buttonY, buttonW, buttonHeight);
            winNextPuzzleButton = new Rectangle(winHomeButton.Right + buttonGap, buttonY, buttonW, buttonHeight);
            RebuildWinPanelTextures();
        }

        /// <summary>
        /// Skipped while the win panel is empty. When drawing, the panel texture is also stretched
        /// over the smaller stats block.
        /// </summary>
        private void RebuildWinPanelTextures()
        {
            if (winPanel.Width <= 0 || winPanel.Height <= 0) return;

            int panelCorner = Math.Max(24, Math.Min(34, winPanel.Width / 15));
            int buttonCorner = Math.Max(18, Math.Min(28, winHomeButton.Height / 2));

            ReplaceTexture(ref winPanelTexture, CreateRoundedRectangle(winPanel.Width, winPanel.Height, panelCorner, Color.White));
            // Home and Next Puzzle have the same size, so one texture serves both.
            ReplaceTexture(ref winActionButtonTexture, CreateRoundedRectangle(winHomeButton.Width, winHomeButton.Height, buttonCorner, Color.White));
        }

        /// <summary>
        /// Counts at most one win per puzzle: the gameWon guard makes repeated solved checks return
        /// early. The new total is saved immediately.
        /// </summary>
        private void CompletePuzzle()
        {
            if (gameWon) return;

            gameWon = true;
            winModalAnimation = 0f;
            totalWins++;
            SaveWins();
        }

        /// <summary>
        /// Places four slow glows at fixed fractions of the screen and 18 sparks at random points
        /// between the insets, kept 30 pixels in from each. UpdateLayout calls this, so the sparks
        /// get new random positions after every resize.
        /// </summary>
        private void InitializeMenuBackground()
        {
            float minDimension = Math.Min(screenWidth, screenHeight);
            float bgTop = safeTop;
            float bgBottom = screenHeight - safeBottom;
            menuGlows = new MenuGlow[]
            {
                new MenuGlow
                {
                    Anchor = new Vector2(screenWidth * 0.18f, bgTop + screenHeight * 0.18f),
                    Drift = new Vector2(screenWidth * 0.06f, screenHeight * 0.04f),
                    Radius = minDimension * 0.34f,
                    Speed = 0.35f,
                    Phase = 0.2f,
                    Color = new Color(70, 120, 230)
                },
                new MenuGlow
                {
                    Anchor = new Vector2(screenWidth * 0.82f, bgTop + screenHeight * 0.28f),
                    Drift = new Vector2(screenWidth * 0.05f, screenHeight * 0.07f),
                    Radius = minDimension * 0.28f,
                    Speed = 0.48f,
                    Phase = 1.8f,
                    Color = new Color(40, 180, 210)
                },
                new MenuGlow
                {
                    Anchor = new Vector2(screenWidth * 0.5f, bgTop + screenHeight * 0.68f),
                    Drift = new Vector2(screenWidth * 0.08f, screenHeight * 0.05f),
                    Radius = minDimension * 0.30f,
                    Speed = 0.28f,
                    Phase = 3.1f,
                    Color = new Color(255, 170, 70)
                },
                new MenuGlow
                {
                    Anchor = new Vector2(screenWidth * 0.22f, bgTop + screenHeight * 0.84f),
                    Drift = new Vector2(screenWidth * 0.04f, screenHeight * 0.03f),
                    Radius = minDimension * 0.20f,
                    Speed = 0.55f,
                    Phase = 4.6f,
                    Color = new Color(120, 90, 220)
                }
            };

            menuSparks = new MenuSpark[18];
            for (int i = 0; i < menuSparks.Length; i++)
            {
                menuSparks[i] = new MenuSpark
                {
                    Anchor = new Vector2((float)random.NextDouble() * screenWidth, MathHelper.Lerp(bgTop + 30f, bgBottom - 30f, (float)random.NextDouble())),
                    Range = MathHelper.Lerp(12f, 46f, (float)random.NextDouble()),
                    Speed = MathHelper.Lerp(0.4f, 1.1f, (float)random.NextDouble()),
                    Phase = MathHelper.TwoPi * (float)random.NextDouble(),
                    Size = MathHelper.Lerp(2f, 5f, (float)random.NextDouble()),
                    Alpha = MathHelper.Lerp(0.18f, 0.42f, (float)random.NextDouble())
                };
            }
        }

        /// <summary>
        /// Paints the menu and consent backdrop: a solid fill, then three rotated light bands whose
        /// strength oscillates between 0.07 and 0.13, then glows and sparks moving on sine and
        /// cosine paths driven by menuAnimationTime.
        /// </summary>
        private void DrawMenuBackground()
        {
            Rectangle background = new Rectangle(0, 0, screenWidth, screenHeight);
            spriteBatch.Draw(pixel, background, bgColor);

            float beamIntensity = 0.10f + 0.03f * (float)Math.Sin(menuAnimationTime * 1.2f);
            DrawMenuBeam(
                new Vector2(screenWidth * 0.22f, safeTop + screenHeight * 0.18f),
                screenWidth * 1.45f,
                screenHeight * 0.12f,
                MathHelper.ToRadians(-18f),
                new Color(55, 95, 190) * beamIntensity);

            DrawMenuBeam(
                new Vector2(screenWidth * 0.74f, safeTop + screenHeight * 0.48f),
                screenWidth * 1.35f,
                screenHeight * 0.10f,
                MathHelper.ToRadians(16f),
                new Color(40, 150, 180) * (beamIntensity * 0.9f));

            DrawMenuBeam(
                new Vector2(screenWidth * 0.38f, safeTop + screenHeight * 0.84f),
                screenWidth * 1.2f,
                screenHeight * 0.08f,
                MathHelper.ToRadians(-10f),
                new Color(230, 130, 70) * (beamIntensity * 0.75f));

            foreach (MenuGlow glow in menuGlows)
            {
                Vector2 position = new Vector2(
                    glow.Anchor.X + (float)Math.Sin(menuAnimationTime * glow.Speed + glow.Phase) * glow.Drift.X,
                    glow.Anchor.Y + (float)Math.Cos(menuAnimationTime * (glow.Speed * 0.8f) + glow.Phase) * glow.Drift.Y);

                // The pulse ranges from 0.82 to 1.02 of the base diameter.
                float pulse = 0.92f + 0.1f * (float)Math.Sin(menuAnimationTime * (glow.Speed * 1.3f) + glow.Phase);
                int diameter = (int)(glow.Radius * 2f * pulse);
                Rectangle glowRect = new Rectangle(
                    (int)(position.X - diameter / 2f),
                    (int)(position.Y - diameter / 2f),
                    diameter,
                    diameter);

                spriteBatch.Draw(glowTexture, glowRect, glow.Color * 0.28f);
            }

            foreach (MenuSpark spark in menuSparks)
            {
                Vector2 sparkPosition = new Vector2(
                    spark.Anchor.X + (float)Math.Sin(menuAnimationTime * spark.Speed + spark.Phase) * spark.Range,
                    spark.Anchor.Y + (float)Math.Cos(menuAnimationTime * (spark.Speed * 1.2f) + spark.Phase) * (spark.Range * 0.55f));

                // The size floors at 1 so that every spark covers at least one pixel.
                int size = Math.Max(1, (int)spark.Size);
                Rectangle sparkRect = new Rectangle((int)sparkPosition.X, (int)sparkPosition.Y, size, size);
                spriteBatch.Draw(pixel, sparkRect, Color.White * spark.Alpha);
            }
        }

        /// <summary>
        /// Stretches the 1x1 pixel to length by thickness. The origin (0.5, 0.5) is in texture
        /// pixels, which is the pixel's center, so the band is centered on center and rotates about
        /// it.
        /// </summary>
        private void DrawMenuBeam(Vector2 center, float length, float thickness, float rotation, Color color)
        {
            spriteBatch.Draw(
                pixel,
                center,
                null,
                color,
                rotation,
                new Vector2(0.5f, 0.5f),
                new Vector2(length, thickness),
                SpriteEffects.None,
                0f);
        }

        /// <summary>
        /// Draws four strips of the given thickness just inside the rectangle's edges; nothing is
        /// drawn for a zero or negative size.
        /// </summary>
        private void DrawOutline(Rectangle rect, int thickness, Color color)
        {
            if (thickness <= 0 || rect.Width <= 0 || rect.Height <= 0) return;

            spriteBatch.Draw(pixel, new Rectangle(rect.X, rect.Y, rect.Width, thickness), color);
            spriteBatch.Draw(pixel, new Rectangle(rect.X, rect.Bottom - thickness, rect.Width, thickness), color);
            spriteBatch.Draw(pixel, new Rectangle(rect.X, rect.Y, thickness, rect.Height), color);
            spriteBatch.Draw(pixel, new Rectangle(rect.Right - thickness, rect.Y, thickness, rect.Height), color);
        }

        /// <summary>
        /// Draws three stacked bands of one color with stepped alpha, strongest at the chosen edge.
        /// Each band is a third of the rectangle's height, at least 2 pixels, and the last band
        /// takes the remainder: a height of 37 gives bands of 12, 12 and 13.
        /// </summary>
        private void DrawVerticalFade(Rectangle rect, bool fromTop, Color color)
        {
            int bandStep = Math.Max(2, rect.Height / 3);
            float[] alphaSteps = fromTop ? new[] { 0.95f, 0.55f, 0.22f } : new[] { 0.22f, 0.55f, 0.95f };

            for (int i = 0; i < 3; i++)
            {
                int bandY = rect.Y + bandStep * i;
                int bandHeight = i == 2 ? (rect.Bottom - bandY) : bandStep;
                spriteBatch.Draw(pixel, new Rectangle(rect.X, bandY, rect.Width, bandHeight), color * alphaSteps[i]);
            }
        }

        /// <summary>
        /// Bottom-aligns the two centered footer lines above the bottom inset and footerPadding,
        /// with a thin divider above them. The text height here is measured directly, while
        /// UpdateLayout reserves space from the font's line spacing.
        /// </summary>
        private void DrawFooter(Color brandColor, Color linkColor, Color dividerColor)
        {
            Vector2 brandSize = font.MeasureString(FooterBrandText) * footerBrandScale;
            Vector2 linkSize = font.MeasureString(FooterLinkText) * footerLinkScale;
            float footerTextHeight = brandSize.Y + footerLineGap + linkSize.Y;
            float footerTextY = screenHeight - safeBottom - footerPadding - footerTextHeight;

            int dividerWidth = Math.Min(screenWidth * 2 / 3, 420);
            int dividerHeight = Math.Max(1, screenWidth / 320);
            Rectangle divider = new Rectangle(
                (screenWidth - dividerWidth) / 2,
                (int)(footerTextY - footerPadding * 0.6f),
                dividerWidth,
                dividerHeight);

            spriteBatch.Draw(pixel, divider, dividerColor);
            spriteBatch.DrawString(font, FooterBrandText, new Vector2((screenWidth - brandSize.X) / 2f, footerTextY), brandColor, 0f, Vector2.Zero, footerBrandScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, FooterLinkText, new Vector2((screenWidth - linkSize.X) / 2f, footerTextY + brandSize.Y + footerLineGap), linkColor, 0f, Vector2.Zero, footerLinkScale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Saves consent, moves to the menu with its entrance animation restarted, and drops any
        /// drag in progress so it does not carry over.
        /// </summary>
        private void AcceptPrivacyPolicy()
        {
            SavePrivacyConsent();
            currentScreen = GameScreen.Menu;
            menuAnimationTime = 0f;
            menuFade = 0f;
            titleFloatOffset = 0f;
            privacyTouchId = -1;
            privacyMouseDragging = false;
        }

        /// <summary>
        /// Checks Exit, then Accept. Returns true when a button took the press, so the caller stops
        /// processing that input.
        /// </summary>
        private bool TryHandlePrivacyButtons(int pointerX, int pointerY)
        {
            if (privacyExitButton.Contains(pointerX, pointerY))
            {
                Exit();
                return true;
            }
            if (privacyAcceptButton.Contains(pointerX, pointerY))
            {
                AcceptPrivacyPolicy();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Captures the starting point for a touch drag.
        /// </summary>
        private void BeginPrivacyScroll(float pointerY)
        {
            privacyTouchStartY = pointerY;
            privacyScrollStartOffset = privacyScrollOffset;
        }

        /// <summary>
        /// A new touch first tries the buttons; if one fires, the remaining touches this frame are
        /// ignored. Otherwise the touch starts a drag if it lands in the text viewport. Only the
        /// touch that started the drag scrolls: moving it down lowers the offset, clamped to the
        /// range 0 to privacyMaxScroll. Releasing that touch, or losing it, ends the drag.
        /// </summary>
        private void HandlePrivacyTouchInput(TouchCollection touches)
        {
            foreach (TouchLocation touch in touches)
            {
                int pointerX = (int)touch.Position.X;
                int pointerY = (int)touch.Position.Y;

                if (touch.State == TouchLocationState.Pressed)
                {
                    if (TryHandlePrivacyButtons(pointerX, pointerY)) return;
                    if (privacyTextViewport.Contains(pointerX, pointerY))
                    {
                        privacyTouchId = touch.Id;
                        BeginPrivacyScroll(touch.Position.Y);
                    }
                    continue;
                }

                if (touch.Id != privacyTouchId) continue;

                if (touch.State == TouchLocationState.Moved)
                {
                    float delta = touch.Position.Y - privacyTouchStartY;
                    privacyScrollOffset = MathHelper.Clamp(privacyScrollStartOffset - delta, 0f, privacyMaxScroll);
                }
                else if (touch.State == TouchLocationState.Released || touch.State == TouchLocationState.Invalid)
                {
                    privacyTouchId = -1;
                }
            }
        }

        /// <summary>
        /// Mouse counterpart of the touch handler. A new left press hits the buttons or starts a
        /// drag in the viewport, holding the button scrolls relative to the press point, and the
        /// wheel scrolls while the pointer is over the viewport. Press and release are detected as
        /// edges against previousMouseState, which Update stores after this method runs.
        /// </summary>
        private void HandlePrivacyMouseInput(MouseState mouseState)
        {
            bool leftPressed = mouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released;
            bool leftReleased = mouseState.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed;

            if (leftPressed)
            {
                if (TryHandlePrivacyButtons(mouseState.X, mouseState.Y)) return;
                if (privacyTextViewport.Contains(mouseState.X, mouseState.Y))
                {
                    privacyMouseDragging = true;
                    privacyMouseDragStartY = mouseState.Y;
                    privacyScrollStartOffset = privacyScrollOffset;
                }
            }

            if (privacyMouseDragging && mouseState.LeftButton == ButtonState.Pressed)
            {
                float delta = mouseState.Y - privacyMouseDragStartY;
                privacyScrollOffset = MathHelper.Clamp(privacyScrollStartOffset - delta, 0f, privacyMaxScroll);
            }

            int wheelDelta = mouseState.ScrollWheelValue - previousMouseState.ScrollWheelValue;
            if (wheelDelta != 0 && privacyTextViewport.Contains(mouseState.X, mouseState.Y))
            {
                // The offset moves 0.35 pixels per wheel unit, so a change of 120 scrolls 42
                // pixels; turning the wheel up moves toward the top.
                privacyScrollOffset = MathHelper.Clamp(privacyScrollOffset - wheelDelta * 0.35f, 0f, privacyMaxScroll);
            }

            if (leftReleased)
            {
                privacyMouseDragging = false;
            }
        }

        /// <summary>
        /// The geometry must change before the puzzle loads, because LoadPuzzle fills arrays at
        /// boardSize.
        /// </summary>
        private void StartPuzzle(Difficulty difficulty)
        {
            SetDifficulty(difficulty);
            LoadPuzzle();
            currentScreen = GameScreen.Playing;
        }

        /// <summary>
        /// Routes one press according to the current screen. On the menu, the difficulty buttons
        /// start a game. On the board, Home returns to the menu, a press inside the grid selects a
        /// cell, a digit button writes into a selected non-given cell and checks for a win, Clear
        /// empties that cell, and Reset restores the givens.
        /// </summary>
        private void HandlePointerPressed(int pointerX, int pointerY)
        {
            if (currentScreen == GameScreen.Menu)
            {
                if (easyButton.Contains(pointerX, pointerY)) StartPuzzle(Difficulty.Easy);
                else if (mediumButton.Contains(pointerX, pointerY)) StartPuzzle(Difficulty.Medium);
                else if (hardButton.Contains(pointerX, pointerY)) StartPuzzle(Difficulty.Hard);
                else if (exitButton.Contains(pointerX, pointerY)) Exit();
                else if (privacyMenuButton.Contains(pointerX, pointerY)) OpenPrivacyPolicyUrl();
            }
            else if (currentScreen == GameScreen.Playing)
            {
                // While the modal is open, only its two buttons react and every other press does
                // nothing.
                if (gameWon)
                {
                    if (winHomeButton.Contains(pointerX, pointerY))
                    {
                        currentScreen = GameScreen.Menu;
                    }
                    else if (winNextPuzzleButton.Contains(pointerX, pointerY))
                    {
                        // Reuses the current difficulty; the geometry is unchanged, so no
                        // SetDifficulty call is needed.
                        LoadPuzzle();
                    }
                    return;
                }

                if (homeButton.Contains(pointerX, pointerY))
                {
                    currentScreen = GameScreen.Menu;
                    return;
                }

                // The cell index is the pixel offset divided by cellSize: with offsetX 40 and
                // cellSize 111, x = 300 gives column 2. Presses outside the grid keep the previous
                // selection.
                if (pointerX >= offsetX && pointerX < offsetX + gridSize && pointerY >= offsetY && pointerY < offsetY + gridSize)
                {
                    selectedCol = (pointerX - offsetX) / cellSize;
                    selectedRow = (pointerY - offsetY) / cellSize;
                }

                for (int i = 0; i < boardSize; i++)
                {
                    if (numberButtons[i].Contains(pointerX, pointerY) && selectedRow != -1 && selectedCol != -1 && !fixedCells[selectedRow, selectedCol])
                    {
                        if (gameWon) continue;

                        board[selectedRow, selectedCol] = i + 1;

                        // Each entry is marked right or wrong against the solution as soon as it
                        // is made.
                        wrongCells[selectedRow, selectedCol] = board[selectedRow, selectedCol] != solution[selectedRow, selectedCol];
                        if (IsBoardSolved())
                        {
                            CompletePuzzle();
                        }
                    }
                }

                if (clearButton.Contains(pointerX, pointerY) && selectedRow != -1 && selectedCol != -1 && !fixedCells[selectedRow, selectedCol] && !gameWon)
                {
                    board[selectedRow, selectedCol] = 0;
                    wrongCells[selectedRow, selectedCol] = false;
                }

                // Reset needs no selected cell.
                if (resetButton.Contains(pointerX, pointerY))
                {
                    ResetCurrentPuzzle();
                }
            }
        }

        /// <summary>
        /// Per-frame order: enforce the consent gate, rebuild the layout if the viewport size
        /// changed, advance the animations, handle input for the current screen, store the mouse
        /// state for the next frame's edge tests, then check the exit keys.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            TouchCollection touches = TouchPanel.GetState();
            MouseState mouseState = Mouse.GetState();

            EnforcePrivacyGate();

            // Update button positions in case of dynamic screen changes
            if (screenWidth != GraphicsDevice.Viewport.Width || screenHeight != GraphicsDevice.Viewport.Height)
            {
                // The viewport changed size, so every layout value, rectangle and texture is
                // recomputed.
                UpdateLayout();
                CreateNumberButtons();
                CreateMenuButtons();
                CreateGameButtons();
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (currentScreen == GameScreen.Menu || currentScreen == GameScreen.Privacy)
            {
                menuAnimationTime += dt;
                titleFloatOffset = (float)Math.Sin(menuAnimationTime * 2f) * 10;

                // The menu fades in at a rate of 2 per second, reaching full visibility in half a
                // second, then holds at 1.
                if (menuFade < 1f) menuFade += dt * 2f;
                if (menuFade > 1f) menuFade = 1f;
            }
            else
            {
                // Zeroing these here makes the menu entrance animation play again each time the
                // player returns to the menu.
                menuAnimationTime = 0f;
                menuFade = 0f;

                if (currentScreen == GameScreen.Playing)
                {
                    if (gameWon)
                    {
                        // The modal rises at a rate of 4 per second, reaching full visibility 0.25
                        // seconds after the win.
                        winModalAnimation = Math.Min(1f, winModalAnimation + dt * 4f);
                    }
                    else
                    {
                        winModalAnimation = 0f;
                    }
                }
            }

            if (currentScreen == GameScreen.Privacy)
            {
                HandlePrivacyTouchInput(touches);
                HandlePrivacyMouseInput(mouseState);
            }
            else
            {
                // Outside the consent screen only new presses matter; drags and held buttons are
                // ignored.
                foreach (TouchLocation touch in touches)
                {
                    if (touch.State == TouchLocationState.Pressed)
                        HandlePointerPressed((int)touch.Position.X, (int)touch.Position.Y);
                }

                if (mouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton == ButtonState.Released)
                {
                    HandlePointerPressed(mouseState.X, mouseState.Y);
                }
            }

            // Stored after both input paths, so press and release edges and wheel changes are
            // measured from frame to frame on every screen.
            previousMouseState = mouseState;

            // The Back button on the first gamepad, or Escape, quits from any screen.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            base.Update(gameTime);
        }

        /// <summary>
        /// Picks a random 4x4 table entry, shuffles a copy, and copies it into the live arrays. The
        /// givens go into puzzle and board and are marked fixed, and no cell is marked wrong. This
        /// relies on boardSize being 4, as SetDifficulty(Easy) sets it.
        /// </summary>
        private void LoadEasyPuzzle()
        {
            List<int[,]> easyPuzzles = new List<int[,]>
            {
                new int[,] {
                    {1,0,0,4},
                    {0,4,1,0},
                    {2,0,4,3},
                    {0,3,0,1}
                }
            };

            List<int[,]> easySolutions = new List<int[,]>
            {
                new int[,] {
                    {1,2,3,4},
                    {3,4,1,2},
                    {2,1,4,3},
                    {4,3,2,1}
                }
            };

            int index = random.Next(easyPuzzles.Count);
            int[,] puzzleData = CloneBoard(easyPuzzles[index]);
            int[,] solutionData = CloneBoard(easySolutions[index]);

            ShufflePuzzle(puzzleData, solutionData);

            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    puzzle[r, c] = puzzleData[r, c];
                    solution[r, c] = solutionData[r, c];
                    board[r, c] = puzzleData[r, c];
                    fixedCells[r, c] = puzzleData[r, c] != 0;
                    wrongCells[r, c] = false;
                }
            }
        }

        /// <summary>
        /// Works like the easy loader on the 6x6 table, and relies on boardSize 6 with boxes of 2
        /// rows by 3 columns.
        /// </summary>
        private void LoadMediumPuzzle()
        {
            List<int[,]> mediumPuzzles = new List<int[,]>
            {
                new int[,]
                {
                    {0,0,3, 4,0,6},
                    {4,0,6, 0,2,0},
                    {0,6,0, 2,3,0},
                    {2,0,4, 0,6,1},
                    {0,4,5, 6,0,2},
                    {6,0,2, 0,4,0}
                }
            };

            List<int[,]> mediumSolutions = new List<int[,]>
            {
                new int[,]
                {
                    {1,2,3, 4,5,6},
                    {4,5,6, 1,2,3},
                    {5,6,1, 2,3,4},
                    {2,3,4, 5,6,1},
                    {3,4,5, 6,1,2},
                    {6,1,2, 3,4,5}
                }
            };

            int index = random.Next(mediumPuzzles.Count);
            int[,] puzzleData = CloneBoard(mediumPuzzles[index]);
            int[,] solutionData = CloneBoard(mediumSolutions[index]);

            ShufflePuzzle(puzzleData, solutionData);

            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    puzzle[r, c] = puzzleData[r, c];
                    solution[r, c] = solutionData[r, c];
                    board[r, c] = puzzleData[r, c];
                    fixedCells[r, c] = puzzleData[r, c] != 0;
                    wrongCells[r, c] = false;
                }
            }
        }

        /// <summary>
        /// The 9x9 loader. Unlike the other loaders, it reallocates the arrays if their size does
        /// not match, and it also clears the win flag and the selection itself.
        /// </summary>
        private void LoadHardPuzzle()
        {
            if (puzzle == null || puzzle.GetLength(0) != boardSize || puzzle.GetLength(1) != boardSize)
            {
                InitializeBoardArrays();
            }

            List<int[,]> hardPuzzles = new List<int[,]>
            {
                new int[,]
                {
                    { 5, 3, 0, 0, 7, 0, 0, 0, 0 },
                    { 6, 0, 0, 1, 9, 5, 0, 0, 0 },
                    { 0, 9, 8, 0, 0, 0, 0, 6, 0 },
                    { 8, 0, 0, 0, 6, 0, 0, 0, 3 },
                    { 4, 0, 0, 8, 0, 3, 0, 0, 1 },
                    { 7, 0, 0, 0, 2, 0, 0, 0, 6 },
                    { 0, 6, 0, 0, 0, 0, 2, 8, 0 },
                    { 0, 0, 0, 4, 1, 9, 0, 0, 5 },
                    { 0, 0, 0, 0, 8, 0, 0, 7, 9 }
                },
                new int[,]
                {
                    { 0, 0, 0, 2, 6, 0, 7, 0, 1 },
                    { 6, 8, 0, 0, 7, 0, 0, 9, 0 },
                    { 1, 9, 0, 0, 0, 4, 5, 0, 0 },
                    { 8, 2, 0, 1, 0, 0, 0, 4, 0 },
                    { 0, 0, 4, 6, 0, 2, 9, 0, 0 },
                    { 0, 5, 0, 0, 0, 3, 0, 2, 8 },
                    { 0, 0, 9, 3, 0, 0, 0, 7, 4 },
                    { 0, 4, 0, 0, 5, 0, 0, 3, 6 },
                    { 7, 0, 3, 0, 1, 8, 0, 0, 0 }
                }
            };

            List<int[,]> hardSolutions = new List<int[,]>
            {
                new int[,]
                {
                    { 5, 3, 4, 6, 7, 8, 9, 1, 2 },  // Solution to puzzle above
                    { 6, 7, 2, 1, 9, 5, 3, 4, 8 },
                    { 1, 9, 8, 3, 4, 2, 5, 6, 7 },
                    { 8, 5, 9, 7, 6, 1, 4, 2, 3 },
                    { 4, 2, 6, 8, 5, 3, 7, 9, 1 },
                    { 7, 1, 3, 9, 2, 4, 8, 5, 6 },
                    { 9, 6, 1, 5, 3, 7, 2, 8, 4 },
                    { 2, 8, 7, 4, 1, 9, 6, 3, 5 },
                    { 3, 4, 5, 2, 8, 6, 1, 7, 9 }
                },
                new int[,]
                {
                    { 4, 3, 5, 2, 6, 9, 7, 8, 1 },  // Solution to puzzle above
                    { 6, 8, 2, 5, 7, 1, 4, 9, 3 },
                    { 1, 9, 7, 8, 3, 4, 5, 6, 2 },
                    { 8, 2, 6, 1, 9, 5, 3, 4, 7 },
                    { 3, 7, 4, 6, 8, 2, 9, 1, 5 },
                    { 9, 5, 1, 7, 4, 3, 6, 2, 8 },
                    { 5, 1, 9, 3, 2, 6, 8, 7, 4 },
                    { 2, 4, 8, 9, 5, 7, 1, 3, 6 },
                    { 7, 6, 3, 4, 1, 8, 2, 5, 9 }
                }
            };

            int index = random.Next(hardPuzzles.Count);
            int[,] puzzleData = CloneBoard(hardPuzzles[index]);
            int[,] solutionData = CloneBoard(hardSolutions[index]);

            ShufflePuzzle(puzzleData, solutionData);

            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    puzzle[r, c] = puzzleData[r, c];
                    solution[r, c] = solutionData[r, c];
                    board[r, c] = puzzleData[r, c];
                    fixedCells[r, c] = puzzleData[r, c] != 0;
                    wrongCells[r, c] = false;
                }
            }

            gameWon = false;
            selectedRow = -1;
            selectedCol = -1;
        }

        /// <summary>
        /// Draws the animated menu. The backdrop comes first, then the floating title, subtitle and
        /// win count faded in by menuFade. Then the Privacy Policy button and the four stacked
        /// buttons slide in with staggered delays, and the footer goes at the bottom.
        /// </summary>
        private void DrawMenuScreen()
        {
            GraphicsDevice.Clear(bgColor);
            spriteBatch.Begin();
            DrawMenuBackground();

            string title = "SUDOKU";
            Vector2 titleSize = font.MeasureString(title) * titleScale;
            Vector2 titlePos = new Vector2((screenWidth - titleSize.X) / 2f, safeTop + 40 + titleFloatOffset);

            spriteBatch.DrawString(font, title, titlePos, Color.White * menuFade, 0f, Vector2.Zero, titleScale, SpriteEffects.None, 0f);

            string subtitle = "Classic Puzzle";
            float subScale = Math.Min(0.8f, buttonTextScale);
            Vector2 subSize = font.MeasureString(subtitle) * subScale;
            Vector2 subPos = new Vector2((screenWidth - subSize.X) / 2f, titlePos.Y + titleSize.Y + mediumSpacing);
            spriteBatch.DrawString(font, subtitle, subPos, Color.LightGray * menuFade, 0f, Vector2.Zero, subScale, SpriteEffects.None, 0f);

            string winsText = "Wins: " + totalWins;
            Vector2 winsSize = font.MeasureString(winsText) * subScale;
            Vector2 winsPos = new Vector2((screenWidth - winsSize.X) / 2f, subPos.Y + subSize.Y + mediumSpacing);
            spriteBatch.DrawString(font, winsText, winsPos, Color.Gold * menuFade, 0f, Vector2.Zero, subScale, SpriteEffects.None, 0f);

            // Delays from 0.02 to 0.26 seconds make the buttons slide in one after another.
            DrawRoundedMenuButton(privacyMenuButton, PrivacyPolicyTitle, new Color(69, 108, 189), 0.02f, Math.Min(buttonTextScale * 0.7f, 0.46f));
            DrawRoundedMenuButton(easyButton, "Easy", Color.ForestGreen, 0.05f);
            DrawRoundedMenuButton(mediumButton, "Medium", Color.SteelBlue, 0.12f);
            DrawRoundedMenuButton(hardButton, "Hard", Color.DarkOrange, 0.19f);
            DrawRoundedMenuButton(exitButton, "Exit", Color.DarkRed, 0.26f);
            DrawFooter(Color.White * 0.85f, new Color(190, 225, 255) * 0.9f, Color.White * 0.18f);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the consent screen in three sprite batches. The first draws the panel, header,
        /// badge and labels; the second draws the policy rows, clipped to the text viewport by a
        /// scissor rectangle; the third draws edge fades, scrollbar, buttons and footer on top. The
        /// scissor needs its own batch because the rasterizer state is fixed for each Begin call.
        /// </summary>
        private void DrawPrivacyScreen()
        {
            GraphicsDevice.Clear(bgColor);
            // Sine waves mapped to the range 0 to 1, each at a different speed, drive the halo,
            // the title glow, the Accept glow and the header sweep.
            float heartbeat = 0.5f + 0.5f * (float)Math.Sin(menuAnimationTime * 1.2f + 0.3f);
            float titlePulse = 0.5f + 0.5f * (float)Math.Sin(menuAnimationTime * 1.8f + 0.9f);
            float buttonPulse = 0.5f + 0.5f * (float)Math.Sin(menuAnimationTime * 2.3f + 0.5f);
            float sweepPhase = 0.5f + 0.5f * (float)Math.Sin(menuAnimationTime * 0.75f);
            Rectangle panelShadowRect = new Rectangle(privacyPanel.X + 7, privacyPanel.Y + 10, privacyPanel.Width, privacyPanel.Height);
            float badgeScale = Math.Min(privacyHintScale * 0.95f, 0.44f);
            Vector2 badgeSize = font.MeasureString(PrivacyPolicyBadgeText) * badgeScale;

            spriteBatch.Begin();
            DrawMenuBackground();
            spriteBatch.Draw(pixel, new Rectangle(0, 0, screenWidth, screenHeight), new Color(8, 12, 22) * 0.30f);

            Rectangle haloRect = new Rectangle(
                privacyPanel.X - privacyPanel.Width / 8,
                privacyPanel.Y - privacyPanel.Height / 10,
                privacyPanel.Width + privacyPanel.Width / 4,
                privacyPanel.Height + privacyPanel.Height / 5);
            spriteBatch.Draw(glowTexture, haloRect, new Color(86, 130, 220) * (0.10f + heartbeat * 0.05f));
            spriteBatch.Draw(privacyPanelTexture, panelShadowRect, new Color(0, 0, 0, 90));
            spriteBatch.Draw(privacyPanelTexture, privacyPanel, new Color(248, 249, 252));
            spriteBatch.Draw(privacyHeaderTexture, privacyHeaderBand, new Color(232, 240, 252));

            Rectangle panelGlowRect = new Rectangle(
                privacyHeaderBand.X - privacyHeaderBand.Width / 12,
                privacyHeaderBand.Y - privacyHeaderBand.Height / 3,
                privacyHeaderBand.Width / 2,
                privacyHeaderBand.Height * 2);
            spriteBatch.Draw(glowTexture, panelGlowRect, new Color(70, 120, 215) * (0.10f + titlePulse * 0.08f));
            float sweepStart = MathHelper.Lerp(privacyHeaderBand.Left - privacyHeaderBand.Width * 0.15f, privacyHeaderBand.Right + privacyHeaderBand.Width * 0.15f, sweepPhase);
            DrawMenuBeam(new Vector2(sweepStart, privacyHeaderBand.Center.Y), privacyHeaderBand.Width * 0.40f, Math.Max(18f, privacyHeaderBand.Height * 0.55f), MathHelper.ToRadians(-11f), Color.White * 0.10f);
            spriteBatch.Draw(privacyBadgeTexture, privacyBadgeRect, new Color(255, 255, 255, 210));

            Vector2 titleSize = font.MeasureString(PrivacyPolicyTitle) * privacyTitleScale;
            Vector2 titlePos = new Vector2(privacyHeaderBand.X + privacyPanelPadding / 2, privacyHeaderBand.Y + mediumSpacing);
            spriteBatch.DrawString(font, PrivacyPolicyTitle, titlePos, new Color(22, 38, 78), 0f, Vector2.Zero, privacyTitleScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, PrivacyPolicyBadgeText, new Vector2(privacyBadgeRect.X + (privacyBadgeRect.Width - badgeSize.X) / 2f, privacyBadgeRect.Y + (privacyBadgeRect.Height - badgeSize.Y) / 2f), new Color(59, 88, 150), 0f, Vector2.Zero, badgeScale, SpriteEffects.None, 0f);

            Vector2 datePos = new Vector2(titlePos.X, titlePos.Y + titleSize.Y + mediumSpacing);
            spriteBatch.DrawString(font, PrivacyPolicyEffectiveDate, datePos, new Color(80, 90, 110), 0f, Vector2.Zero, privacyBodyScale, SpriteEffects.None, 0f);

            // The hint text depends on whether there is anything to scroll.
            string hintText = privacyMaxScroll > 0f ? "Swipe to read the full policy" : "Policy ready to review";
            Vector2 hintPos = new Vector2(titlePos.X, datePos.Y + font.LineSpacing * privacyBodyScale + smallSpacing);
            spriteBatch.DrawString(font, hintText, hintPos, new Color(95, 110, 132), 0f, Vector2.Zero, privacyHintScale, SpriteEffects.None, 0f);

            spriteBatch.Draw(pixel, new Rectangle(privacyTextViewport.X, privacyTextViewport.Y - smallSpacing, privacyTextViewport.Width + privacyScrollBarWidth + smallSpacing, 1), new Color(200, 206, 216));
            spriteBatch.Draw(privacyViewportTexture, privacyViewportFrame, new Color(241, 244, 249));

            string actionHint = "Accept to continue to the main menu";
            float actionHintScale = Math.Min(privacyHintScale, 0.42f);
            Vector2 actionHintSize = font.MeasureString(actionHint) * actionHintScale;
            Vector2 actionHintPos = new Vector2((screenWidth - actionHintSize.X) / 2f, privacyAcceptButton.Y - actionHintSize.Y - smallSpacing);
            spriteBatch.DrawString(font, actionHint, actionHintPos, new Color(220, 227, 240) * (0.75f + buttonPulse * 0.15f), 0f, Vector2.Zero, actionHintScale, SpriteEffects.None, 0f);

            spriteBatch.End();

            // Saved and restored afterwards so that later drawing keeps the device's earlier clip
            // region.
            Rectangle previousScissor = GraphicsDevice.ScissorRectangle;
            GraphicsDevice.ScissorRectangle = privacyTextViewport;

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, scissorRasterizer);
            // Rows start above the viewport's top edge by the scroll offset, and the scissor clips
            // any row outside the viewport.
            float y = privacyTextViewport.Y - privacyScrollOffset;
            foreach (string line in privacyPolicyLines)
            {
                spriteBatch.DrawString(
                    font,
                    line,
                    new Vector2(privacyTextViewport.X, y),
                    new Color(48, 54, 66),
                    0f,
                    Vector2.Zero,
                    privacyBodyScale,
                    SpriteEffects.None,
                    0f);
                y += privacyLineHeight;
            }
            spriteBatch.End();

            GraphicsDevice.ScissorRectangle = previousScissor;

            spriteBatch.Begin();
            // Fades over the first and last few pixels of the viewport blend the clipped text
            // edges into the viewport background.
            DrawVerticalFade(new Rectangle(privacyTextViewport.X, privacyTextViewport.Y, privacyTextViewport.Width, mediumSpacing + smallSpacing), true, new Color(241, 244, 249));
            DrawVerticalFade(new Rectangle(privacyTextViewport.X, privacyTextViewport.Bottom - (mediumSpacing + smallSpacing), privacyTextViewport.Width, mediumSpacing + smallSpacing), false, new Color(241, 244, 249));

            Rectangle track = new Rectangle(
                privacyTextViewport.Right + smallSpacing,
                privacyTextViewport.Y,
                privacyScrollBarWidth,
                privacyTextViewport.Height);
            spriteBatch.Draw(pixel, track, new Color(220, 224, 232));

            if (privacyMaxScroll > 0f)
            {
                // The thumb's length is the visible share of the text, at least 24 pixels: a
                // 500-pixel viewport with 700 pixels of scroll gives 500 × 500 / 1200, about 208.
                // Its position follows the offset divided by the range.
                int thumbHeight = Math.Max(24, (int)(privacyTextViewport.Height * (privacyTextViewport.Height / (privacyTextViewport.Height + privacyMaxScroll))));
                float progress = privacyScrollOffset / privacyMaxScroll;
                int thumbY = track.Y + (int)((track.Height - thumbHeight) * progress);
                Rectangle thumb = new Rectangle(track.X, thumbY, track.Width, thumbHeight);
                spriteBatch.Draw(pixel, thumb, new Color(78, 112, 190) * (0.8f + titlePulse * 0.18f));
            }

            DrawStaticButton(privacyExitButton, "Exit", new Color(154, 58, 58), Color.White, privacyButtonTextScale, new Color(112, 38, 38), 0f, privacyActionButtonTexture);
            DrawStaticButton(privacyAcceptButton, "Accept", new Color(46, 128, 78), Color.White, privacyButtonTextScale, new Color(28, 92, 54), 0.12f + buttonPulse * 0.10f, privacyActionButtonTexture);
            DrawFooter(Color.White * 0.85f, new Color(190, 225, 255) * 0.9f, Color.White * 0.18f);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws a small rounded label with a soft offset shadow, a one-pixel highlight and
        /// centered text, using the shared rounded texture.
        /// </summary>
        private void DrawGameChip(Rectangle rect, string text, Color fillColor, Color textColor, float textScale)
        {
            Rectangle shadowRect = new Rectangle(
                rect.X + 3,
                rect.Y + 4,
                rect.Width,
                rect.Height);

            spriteBatch.Draw(roundedButton, shadowRect, new Color(0, 0, 0, 40));
            spriteBatch.Draw(roundedButton, rect, fillColor);

            Rectangle highlightRect = new Rectangle(rect.X + rect.Width / 7, rect.Y + 3, rect.Width - rect.Width / 4, 1);
            spriteBatch.Draw(pixel, highlightRect, Color.White * 0.18f);

            Vector2 textSize = font.MeasureString(text) * textScale;
            Vector2 textPos = new Vector2(
                rect.X + (rect.Width - textSize.X) / 2,
                rect.Y + (rect.Height - textSize.Y) / 2);

            spriteBatch.DrawString(
                font,
                text,
                textPos,
                textColor,
                0f,
                Vector2.Zero,
                textScale,
                SpriteEffects.None,
                0f);
        }

        /// <summary>
        /// Draws the win overlay, driven by a smoothstep of winModalAnimation. The dimmer, halo,
        /// panel and text fade in while the panel rises 20 pixels into place; at an animation value
        /// of 0.5 the eased value is 0.5 and the panel is still 10 pixels low. The Total Wins block
        /// fills the space between the subtitle and the buttons, and is at least 80 pixels tall.
        /// </summary>
        private void DrawWinModal()
        {
            // Smoothstep, t²(3 − 2t), which eases both the start and the end.
            float eased = winModalAnimation * winModalAnimation * (3f - 2f * winModalAnimation);
            int lift = (int)((1f - eased) * 20f);

            Rectangle animatedPanel = new Rectangle(winPanel.X, winPanel.Y + lift, winPanel.Width, winPanel.Height);
            Rectangle panelShadowRect = new Rectangle(animatedPanel.X + 5, animatedPanel.Y + 7, animatedPanel.Width, animatedPanel.Height);
            Rectangle haloRect = new Rectangle(
                animatedPanel.X - animatedPanel.Width / 6,
                animatedPanel.Y - animatedPanel.Height / 4,
                animatedPanel.Width + animatedPanel.Width / 3,
                animatedPanel.Height + animatedPanel.Height / 2);

            // The screen dimmer reaches at most 0.48 opacity at full animation.
            spriteBatch.Draw(pixel, new Rectangle(0, 0, screenWidth, screenHeight), new Color(10, 16, 28) * (0.48f * eased));
            spriteBatch.Draw(glowTexture, haloRect, new Color(80, 170, 120) * (0.16f * eased));
            spriteBatch.Draw(winPanelTexture, panelShadowRect, Color.Black * (0.24f * eased));
            spriteBatch.Draw(winPanelTexture, animatedPanel, new Color(247, 251, 248) * eased);
            spriteBatch.Draw(pixel, new Rectangle(animatedPanel.X + mediumSpacing, animatedPanel.Y + 4, animatedPanel.Width - mediumSpacing * 2, 2), Color.White * (0.5f * eased));

            string titleText = "Puzzle Complete!";
            float titleTextScale = Math.Min(0.78f, buttonTextScale * 0.95f);
            Vector2 titleTextSize = font.MeasureString(titleText) * titleTextScale;
            Vector2 titlePos = new Vector2(
                animatedPanel.X + (animatedPanel.Width - titleTextSize.X) / 2f,
                animatedPanel.Y + winPanelPadding);
            spriteBatch.DrawString(font, titleText, titlePos, new Color(34, 112, 62) * eased, 0f, Vector2.Zero, titleTextScale, SpriteEffects.None, 0f);

            string subtitleText = "You solved the board";
            float subtitleScale = Math.Min(0.42f, buttonTextScale * 0.58f);
            Vector2 subtitleSize = font.MeasureString(subtitleText) * subtitleScale;
            Vector2 subtitlePos = new Vector2(
                animatedPanel.X + (animatedPanel.Width - subtitleSize.X) / 2f,
                titlePos.Y + titleTextSize.Y + smallSpacing);
            spriteBatch.DrawString(font, subtitleText, subtitlePos, new Color(106, 121, 135) * eased, 0f, Vector2.Zero, subtitleScale, SpriteEffects.None, 0f);

            Rectangle homeRect = new Rectangle(
                winHomeButton.X,
                winHomeButton.Y + lift,
                winHomeButton.Width,
                winHomeButton.Height);

            Rectangle nextRect = new Rectangle(
                winNextPuzzleButton.X,
                winNextPuzzleButton.Y + lift,
                winNextPuzzleButton.Width,
                winNextPuzzleButton.Height);

            int statsTop = (int)(subtitlePos.Y + subtitleSize.Y + mediumSpacing);
            int statsBottom = homeRect.Y - largeSpacing;
            Rectangle statsPanel = new Rectangle(
                animatedPanel.X + winPanelPadding,
                statsTop,
                animatedPanel.Width - winPanelPadding * 2,
                Math.Max(80, statsBottom - statsTop));

            spriteBatch.Draw(winPanelTexture, statsPanel, new Color(229, 240, 233) * eased);
            spriteBatch.Draw(pixel, new Rectangle(statsPanel.X + mediumSpacing, statsPanel.Y + 3, statsPanel.Width - mediumSpacing * 2, 1), Color.White * (0.38f * eased));

            string headingText = "Total Wins";
            float headingScale = Math.Min(0.4f, buttonTextScale * 0.55f);
            Vector2 headingSize = font.MeasureString(headingText) * headingScale;
            Vector2 headingPos = new Vector2(
                statsPanel.X + (statsPanel.Width - headingSize.X) / 2f,
                statsPanel.Y + mediumSpacing);
            spriteBatch.DrawString(font, headingText, headingPos, new Color(76, 96, 86) * eased, 0f, Vector2.Zero, headingScale, SpriteEffects.None, 0f);

            string winValueText = totalWins.ToString();
            float winsScale = Math.Min(1.0f, titleTextScale * 1.2f);
            Vector2 winValueSize = font.MeasureString(winValueText) * winsScale;
            Vector2 winValuePos = new Vector2(
                statsPanel.X + (statsPanel.Width - winValueSize.X) / 2f,
                statsPanel.Y + (statsPanel.Height - winValueSize.Y) / 2f + smallSpacing / 2f);
            spriteBatch.DrawString(font, winValueText, winValuePos, new Color(34, 112, 62) * eased, 0f, Vector2.Zero, winsScale, SpriteEffects.None, 0f);

            DrawStaticButton(homeRect, "Home", new Color(87, 96, 122) * eased, Color.White * eased, Math.Min(0.68f, buttonTextScale), new Color(58, 66, 87), 0f, winActionButtonTexture);
            DrawStaticButton(nextRect, "Next Puzzle", new Color(52, 145, 85) * eased, Color.White * eased, Math.Min(0.62f, buttonTextScale), new Color(30, 96, 56), 0.1f * eased, winActionButtonTexture);
        }

        /// <summary>
        /// Draws the play screen. It draws a light backdrop with two glows, then the header card
        /// with Home, the title and chips for difficulty and wins, then the board panel, every cell
        /// and the box borders. The digit and action buttons and the footer follow, and the win
        /// modal comes last so it covers everything.
        /// </summary>
        private void DrawGameScreen()
        {
            GraphicsDevice.Clear(new Color(236, 240, 247));
            spriteBatch.Begin();
            spriteBatch.Draw(pixel, new Rectangle(0, 0, screenWidth, screenHeight), new Color(236, 240, 247));

            spriteBatch.Draw(glowTexture, new Rectangle(-screenWidth / 8, safeTop - screenHeight / 10, screenWidth / 2, screenHeight / 2), new Color(88, 122, 206) * 0.10f);
            spriteBatch.Draw(glowTexture, new Rectangle(screenWidth / 2, screenHeight / 3, screenWidth / 2, screenHeight / 2), new Color(245, 178, 89) * 0.08f);

            Rectangle cardShadowRect = new Rectangle(gameHeaderCard.X + 4, gameHeaderCard.Y + 6, gameHeaderCard.Width, gameHeaderCard.Height);
            spriteBatch.Draw(gameHeaderTexture, cardShadowRect, new Color(0, 0, 0, 36));
            spriteBatch.Draw(gameHeaderTexture, gameHeaderCard, new Color(247, 249, 253));
            spriteBatch.Draw(pixel, new Rectangle(gameHeaderCard.X + mediumSpacing, gameHeaderCard.Y + 4, gameHeaderCard.Width - mediumSpacing * 2, 2), Color.White * 0.55f);

            // Chip text is capped at 0.42 scale.
            float chipScale = Math.Min(buttonTextScale * 0.7f, 0.42f);
            string difficultyText = selectedDifficulty.ToString();
            string winsText = "Wins " + totalWins;
            Vector2 difficultySize = font.MeasureString(difficultyText) * chipScale;
            Vector2 winsSize = font.MeasureString(winsText) * chipScale;
            int chipHeight = Math.Max(28, (int)Math.Ceiling(font.LineSpacing * chipScale) + smallSpacing * 2);
            int winsWidth = (int)Math.Ceiling(winsSize.X) + mediumSpacing * 2;
            int difficultyWidth = (int)Math.Ceiling(difficultySize.X) + mediumSpacing * 2;
            int chipGap = smallSpacing;
            // The chips are right-aligned in the header: wins at the far right and difficulty to
            // its left.
            Rectangle winsRect = new Rectangle(gameHeaderCard.Right - mediumSpacing - winsWidth, gameHeaderCard.Y + (gameHeaderCard.Height - chipHeight) / 2, winsWidth, chipHeight);
            Rectangle difficultyRect = new Rectangle(winsRect.X - chipGap - difficultyWidth, winsRect.Y, difficultyWidth, chipHeight);

            string titleText = "Sudoku";
            float titleTextScale = Math.Min(0.62f, buttonTextScale * 0.78f);
            Vector2 titleTextSize = font.MeasureString(titleText) * titleTextScale;
            Vector2 titlePos = new Vector2(homeButton.Right + mediumSpacing, gameHeaderCard.Y + mediumSpacing);

            string subTitleText = "Focus mode";
            float subTitleScale = Math.Min(0.4f, buttonTextScale * 0.55f);
            Vector2 subTitlePos = new Vector2(titlePos.X, titlePos.Y + titleTextSize.Y + smallSpacing / 2f);

            DrawStaticButton(homeButton, "Home", new Color(83, 73, 160), Color.White, 0.5f, new Color(58, 49, 120), 0.04f);
            DrawGameChip(difficultyRect, difficultyText, new Color(224, 234, 252), new Color(56, 83, 138), chipScale);
            DrawGameChip(winsRect, winsText, new Color(255, 238, 204), new Color(148, 92, 12), chipScale);
            spriteBatch.DrawString(font, titleText, titlePos, new Color(37, 49, 76), 0f, Vector2.Zero, titleTextScale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, subTitleText, subTitlePos, new Color(108, 118, 140), 0f, Vector2.Zero, subTitleScale, SpriteEffects.None, 0f);

            // Cell lines are thin, and box lines are at least 3 pixels; both scale with screen
            // width.
            int thinLine = Math.Max(1, screenWidth / 280);
            int thickLine = Math.Max(3, screenWidth / 120);

            Rectangle boardShadowRect = new Rectangle(gameBoardPanel.X + 6, gameBoardPanel.Y + 8, gameBoardPanel.Width, gameBoardPanel.Height);
            spriteBatch.Draw(gameBoardPanelTexture, boardShadowRect, new Color(0, 0, 0, 32));
            spriteBatch.Draw(gameBoardPanelTexture, gameBoardPanel, Color.White);
            spriteBatch.Draw(pixel, new Rectangle(gameBoardPanel.X + mediumSpacing, gameBoardPanel.Y + 4, gameBoardPanel.Width - mediumSpacing * 2, 2), Color.White * 0.55f);

            for (int r = 0; r < boardSize; r++)
            {
                for (int c = 0; c < boardSize; c++)
                {
                    Rectangle cellRect = new Rectangle(
                        offsetX + c * cellSize,
                        offsetY + r * cellSize,
                        cellSize,
                        cellSize);

                    // Alternating tint by box: the lighter shade is used where box row plus box
                    // column is even.
                    bool isLightBlockCell = ((r / boxRows) + (c / boxCols)) % 2 == 0;
                    cellColor = isLightBlockCell ? new Color(249, 250, 255) : new Color(243, 246, 252);

                    // Later assignments override earlier ones, which sets the priority: selected
                    // beats wrong, wrong beats the row and column highlight, that beats given, and
                    // given beats the box tint.
                    bool isSelected = r == selectedRow && c == selectedCol;
                    bool isRelated = r == selectedRow || c == selectedCol;

                    if (fixedCells[r, c])
                        cellColor = new Color(231, 236, 246);

                    if (isRelated && selectedRow != -1 && selectedCol != -1)
                        cellColor = new Color(224, 236, 255);

                    if (wrongCells[r, c] && !fixedCells[r, c])
                        cellColor = new Color(255, 228, 228);

                    if (isSelected)
                        cellColor = new Color(255, 234, 187);

                    spriteBatch.Draw(pixel, cellRect, cellColor);

                    Rectangle innerHighlight = new Rectangle(cellRect.X + 1, cellRect.Y + 1, cellRect.Width - 2, 1);
                    spriteBatch.Draw(pixel, innerHighlight, Color.White * 0.4f);

                    // Each cell draws only its top and left lines; the grid's right and bottom
                    // edges are drawn once after the loop.
                    Rectangle topCellBorder = new Rectangle(cellRect.X, cellRect.Y, cellRect.Width, thinLine);
                    Rectangle leftCellBorder = new Rectangle(cellRect.X, cellRect.Y, thinLine, cellRect.Height);
                    spriteBatch.Draw(pixel, topCellBorder, new Color(126, 139, 166));
                    spriteBatch.Draw(pixel, leftCellBorder, new Color(126, 139, 166));

                    if (board[r, c] != 0)
                    {
                        string numText = board[r, c].ToString();
                        Vector2 textSize = font.MeasureString(numText) * cellTextScale;
                        Vector2 textPos = new Vector2(
                            cellRect.X + (cellRect.Width - textSize.X) / 2,
                            cellRect.Y + (cellRect.Height - textSize.Y) / 2);

                        Color textColor;
                        // Givens are dark, wrong entries red and correct entries blue.
                        if (fixedCells[r, c]) textColor = new Color(40, 48, 64);
                        else if (wrongCells[r, c]) textColor = new Color(192, 56, 56);
                        else textColor = new Color(58, 96, 184);

                        spriteBatch.DrawString(font, numText, textPos, textColor, 0f, Vector2.Zero, cellTextScale, SpriteEffects.None, 0f);
                    }
                }
            }

            // The grid's right and bottom edges, drawn 2 pixels inside it.
            Rectangle rightBoardBorder = new Rectangle(offsetX + gridSize - 2, offsetY, 2, gridSize);
            Rectangle bottomBoardBorder = new Rectangle(offsetX, offsetY + gridSize - 2, gridSize, 2);
            spriteBatch.Draw(pixel, rightBoardBorder, new Color(56, 66, 88));
            spriteBatch.Draw(pixel, bottomBoardBorder, new Color(56, 66, 88));

            // Thick lines every boxRows rows and every boxCols columns, from 0 through boardSize.
            // A 6x6 board with 2x3 boxes gets horizontal lines at rows 0, 2, 4 and 6 and vertical
            // lines at columns 0, 3 and 6.
            for (int i = 0; i <= boardSize; i += boxRows)
            {
                Rectangle horizontalBoxBorder = new Rectangle(offsetX, offsetY + i * cellSize, gridSize, thickLine);
                spriteBatch.Draw(pixel, horizontalBoxBorder, new Color(48, 60, 84));
            }

            for (int i = 0; i <= boardSize; i += boxCols)
            {
                Rectangle verticalBoxBorder = new Rectangle(offsetX + i * cellSize, offsetY, thickLine, gridSize);
                spriteBatch.Draw(pixel, verticalBoxBorder, new Color(48, 60, 84));
            }

            for (int i = 0; i < boardSize; i++)
            {
                Rectangle btn = numberButtons[i];
                string num = (i + 1).ToString();
                // Highlights the digit button that matches the selected cell's value.
                bool isMatch = selectedRow != -1 && selectedCol != -1 && board[selectedRow, selectedCol] == i + 1;
                DrawStaticButton(btn, num, isMatch ? new Color(92, 126, 210) : new Color(118, 133, 154), Color.White, buttonTextScale, new Color(66, 79, 103), isMatch ? 0.1f : 0f);
            }

            DrawStaticButton(clearButton, "Clear", new Color(169, 52, 52), Color.White, Math.Min(0.72f, buttonTextScale), new Color(114, 33, 33), 0.04f);
            DrawStaticButton(resetButton, "Reset", new Color(42, 132, 74), Color.White, Math.Min(0.72f, buttonTextScale), new Color(28, 96, 53), 0.05f);
            DrawFooter(new Color(60, 60, 60), new Color(55, 95, 170), new Color(0, 0, 0, 24));

            if (gameWon)
            {
                DrawWinModal();
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws a menu button with an entrance animation. Progress is (menuAnimationTime − delay)
        /// × 3, clamped to the range 0 to 1, so each button takes a third of a second after its
        /// delay. The button slides up from 40 pixels below while its shadow, fill and text fade
        /// in. With delay 0.05 at time 0.2, t = 0.45, eased is about 0.425, and the offset is 22
        /// pixels.
        /// </summary>
        private void DrawRoundedMenuButton(Rectangle rect, string text, Color fillColor, float delay, float? textScaleOverride = null)
        {
            float t = MathHelper.Clamp((menuAnimationTime - delay) * 3f, 0f, 1f);
            float eased = t * t * (3f - 2f * t); // smoothstep
            int yOffset = (int)((1f - eased) * 40);
            float scale = textScaleOverride ?? buttonTextScale;

            Rectangle animated = new Rectangle(rect.X, rect.Y + yOffset, rect.Width, rect.Height);

            Rectangle shadowRect = new Rectangle(animated.X + 4, animated.Y + 4, animated.Width, animated.Height);
            spriteBatch.Draw(roundedButton, shadowRect, new Color((byte)0, (byte)0, (byte)0, (byte)(80 * eased)));

            spriteBatch.Draw(roundedButton, animated, fillColor * eased);

            Vector2 textSize = font.MeasureString(text) * scale;
            Vector2 textPos = new Vector2(animated.X + (animated.Width - textSize.X) / 2, animated.Y + (animated.Height - textSize.Y) / 2);
            spriteBatch.DrawString(font, text, textPos, Color.White * eased, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws a button with an optional glow behind it, drawn only when glowStrength is
        /// positive. Then come an offset shadow, the fill, a faint top highlight, a one-pixel
        /// bottom shade in borderColor, and centered text. When no exact-size texture is passed,
        /// the shared rounded texture is used.
        /// </summary>
        private void DrawStaticButton(Rectangle rect, string text, Color fillColor, Color textColor, float textScale, Color borderColor, float glowStrength, Texture2D backgroundTexture = null)
        {
            Texture2D buttonTexture = backgroundTexture ?? roundedButton;
            if (glowStrength > 0f)
            {
                int glowInset = Math.Max(24, rect.Height / 2);
                Rectangle glowRect = new Rectangle(
                    rect.X - glowInset,
                    rect.Y - glowInset / 2,
                    rect.Width + glowInset * 2,
                    rect.Height + glowInset);
                spriteBatch.Draw(glowTexture, glowRect, fillColor * glowStrength);
            }

            Rectangle shadowRect = new Rectangle(rect.X + 4, rect.Y + 5, rect.Width, rect.Height);
            spriteBatch.Draw(buttonTexture, shadowRect, new Color(0, 0, 0, 65));
            spriteBatch.Draw(buttonTexture, rect, fillColor);

            Rectangle topHighlight = new Rectangle(rect.X + rect.Width / 8, rect.Y + 4, rect.Width - rect.Width / 4, Math.Max(8, rect.Height / 4));
            spriteBatch.Draw(pixel, topHighlight, Color.White * 0.10f);

            Rectangle bottomShade = new Rectangle(rect.X + rect.Width / 10, rect.Bottom - 4, rect.Width - rect.Width / 5, 1);
            spriteBatch.Draw(pixel, bottomShade, borderColor * 0.55f);

            Vector2 textSize = font.MeasureString(text) * textScale;
            Vector2 textPos = new Vector2(
                rect.X + (rect.Width - textSize.X) / 2,
                rect.Y + (rect.Height - textSize.Y) / 2);

            spriteBatch.DrawString(
                font,
                text,
                textPos,
                textColor,
                0f,
                Vector2.Zero,
                textScale,
                SpriteEffects.None,
                0f);
        }

        /// <summary>
        /// Dispatches rendering to the current screen. Each screen method clears the device and
        /// runs its own sprite batches.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            if (currentScreen == GameScreen.Privacy)
            {
                DrawPrivacyScreen();
            }
            else if (currentScreen == GameScreen.Menu)
            {
                DrawMenuScreen();
            }
            else if (currentScreen == GameScreen.Playing)
            {
                DrawGameScreen();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Parameters of one drifting glow. Anchor is the rest position, Drift the sine and cosine
        /// amplitude on each axis, Speed and Phase the time scale and offset, and Radius the base
        /// half-size before pulsing.
        /// </summary>
        private struct MenuGlow
        {
            public Vector2 Anchor;
            public Vector2 Drift;
            public float Radius;
            public float Speed;
            public float Phase;
            public Color Color;
        }

        /// <summary>
        /// One background spark. It circles Anchor with a horizontal amplitude of Range and a
        /// vertical amplitude of 0.55 × Range, and is drawn as a square of Size pixels at a fixed
        /// Alpha.
        /// </summary>
        private struct MenuSpark
        {
            public Vector2 Anchor;
            public float Range;
            public float Speed;
            public float Phase;
            public float Size;
            public float Alpha;
        }
    }
}
