/*
 * Runs a real Game1 and reaches into its private fields and methods by name through reflection.
 * Each test points XDG_DATA_HOME at a new temporary folder. It may write a preferences JSON file
 * there, then builds the game and runs one frame. Input is simulated in two ways: pressing the
 * centre of the game's own rectangles through HandlePointerPressed, or passing mouse and touch
 * states to the privacy handlers. The assembly attribute keeps tests sequential, which matters
 * because tests change the process-wide XDG_DATA_HOME and PATH variables.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SudokuGame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SudokuGame.Tests
{
    /// <summary>
    /// Drives a real Game1 as Program.cs starts it, one frame at a time under Xvfb, through the
    /// game's own private input handlers and button rectangles. Each test has its own
    /// preferences folder.
    /// </summary>
    public sealed class GameTests : IDisposable
    {
        /// <summary>
        /// Must equal the policy version the game treats as current, because tests both supply it
        /// as already accepted and expect it back in the saved file.
        /// </summary>
        private const string Version = "08-APR-2026";
        /// <summary>
        /// Only non-public instance members match, so GetField or GetMethod return null for a
        /// public or static name, and the helpers below then fail with a NullReferenceException.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A "data" child of a fresh temp directory, so Dispose can remove the whole temp tree
        /// through its parent.
        /// </summary>
        private readonly string dataHome = Path.Combine(Directory.CreateTempSubdirectory("sudoku-tests").FullName, "data");

        public GameTests()
        {
            // Set before any Game1 is built, so the game resolves its preferences under this
            // test's own folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            // Deletes the parent temp directory recursively, including any preferences file the
            // game wrote.
            Directory.Delete(Path.GetDirectoryName(dataHome), true);
        }

        private string PreferencesPath => Path.Combine(dataHome, "NorteZo", "SudokuGame", "preferences.json");

        private Game1 Start(string preferences = null)
        {
            if (preferences != null)
            {
                // The directory is created first because WriteAllText does not create missing
                // folders.
                Directory.CreateDirectory(Path.GetDirectoryName(PreferencesPath));
                File.WriteAllText(PreferencesPath, preferences);
            }
            Game1 game = new Game1();
            // One frame lets the game load preferences and choose its first screen before the test
            // inspects it.
            game.RunOneFrame();
            return game;
        }

        /// <summary>
        /// Builds JSON that records the current version as accepted, so the game opens on the menu
        /// with the given win count.
        /// </summary>
        private Game1 StartAccepted(int wins = 0) =>
            Start("{\"TotalWins\": " + wins + ", \"AcceptedPrivacyPolicyVersion\": \"" + Version + "\"}");

        private static T Get<T>(Game1 game, string field) => (T)typeof(Game1).GetField(field, Private).GetValue(game);

        private static void Set(Game1 game, string field, object value) => typeof(Game1).GetField(field, Private).SetValue(game, value);

        private static void Call(Game1 game, string method, params object[] args) => typeof(Game1).GetMethod(method, Private).Invoke(game, args);

        /// <summary>
        /// The screen enum is private to Game1, so tests compare its name as a string.
        /// </summary>
        private static string Screen(Game1 game) => Get<object>(game, "currentScreen").ToString();

        private static void Press(Game1 game, Rectangle rect) => Call(game, "HandlePointerPressed", rect.Center.X, rect.Center.Y);

        private static void Press(Game1 game, string button) => Press(game, Get<Rectangle>(game, button));

        /// <summary>
        /// One mouse frame as Update runs it: the handler, then the state kept for the next edge.
        /// </summary>
        private static void Mouse(Game1 game, Point at, bool down, int wheel = 0)
        {
            ButtonState left = down ? ButtonState.Pressed : ButtonState.Released;
            // The third argument is the cumulative wheel value, not a delta; the only button ever
            // set is the left one.
            MouseState state = new MouseState(at.X, at.Y, wheel, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            Call(game, "HandlePrivacyMouseInput", state);
            // Storing this state makes the next call see a change from it: a press edge, a drag
            // distance or a wheel difference.
            Set(game, "previousMouseState", state);
        }

        private static void Touch(Game1 game, TouchLocationState state, Point at) =>
            Call(game, "HandlePrivacyTouchInput", new TouchCollection(new[] { new TouchLocation(7, state, at.ToVector2()) }));

        private static float Scroll(Game1 game) => Get<float>(game, "privacyScrollOffset");

        private static void SelectCell(Game1 game, int row, int col)
        {
            int size = Get<int>(game, "cellSize");
            // Targets the cell centre; with offsetX 100, size 80 and col 2 the x is 100 + 160 + 40
            // = 300.
            Call(game, "HandlePointerPressed", Get<int>(game, "offsetX") + col * size + size / 2, Get<int>(game, "offsetY") + row * size + size / 2);
        }

        /// <summary>
        /// Buttons are stored from 1 upward, so the button for number n is at index n - 1.
        /// </summary>
        private static void PressNumber(Game1 game, int number) => Press(game, Get<Rectangle[]>(game, "numberButtons")[number - 1]);

        private static (int Row, int Col) FirstCell(Game1 game, bool given)
        {
            int[,] puzzle = Get<int[,]>(game, "puzzle");
            for (int r = 0; r < puzzle.GetLength(0); r++)
            {
                for (int c = 0; c < puzzle.GetLength(1); c++)
                {
                    // Scans in row-major order and returns the first given cell (nonzero) or the
                    // first empty one, depending on the flag.
                    if ((puzzle[r, c] != 0) == given) return (r, c);
                }
            }
            // Reached only when no cell of the requested kind exists.
            throw new InvalidOperationException("no such cell");
        }

        private static void SolveWithButtons(Game1 game)
        {
            int[,] puzzle = Get<int[,]>(game, "puzzle");
            int[,] solution = Get<int[,]>(game, "solution");
            for (int r = 0; r < puzzle.GetLength(0); r++)
            {
                for (int c = 0; c < puzzle.GetLength(1); c++)
                {
                    // Given cells are skipped; each empty cell gets its solution value, so the
                    // final press completes the board.
                    if (puzzle[r, c] != 0) continue;
                    SelectCell(game, r, c);
                    PressNumber(game, solution[r, c]);
                }
            }
        }

        private static bool Exits(Game1 game, Action press)
        {
            bool exited = false;
            // The handler is attached before the press so an exit raised during the following
            // frame is seen.
            game.Exiting += (sender, args) => exited = true;
            press();
            game.RunOneFrame();
            return exited;
        }

        [Fact]
        public void StartShowsPrivacyUntilTheCurrentVersionIsAccepted()
        {
            using (Game1 game = Start())
            {
                Assert.Equal("Privacy", Screen(game));
                Assert.False(game.PrivacyAccepted);
                // Starting with no preferences file still creates the preferences folder.
                Assert.True(Directory.Exists(Path.GetDirectoryName(PreferencesPath)));
                // Forcing the menu by hand does not get past consent: after one more frame the
                // game is back on the privacy screen.
                Set(game, "currentScreen", Enum.Parse(Get<object>(game, "currentScreen").GetType(), "Menu"));
                game.RunOneFrame();
                Assert.Equal("Privacy", Screen(game));
            }
            using (Game1 game = StartAccepted(3))
            {
                Assert.Equal("Menu", Screen(game));
                Assert.Equal(3, Get<int>(game, "totalWins"));
            }
            // A stored version that differs from the current one counts as not accepted.
            using (Game1 game = Start("{\"TotalWins\": 2, \"AcceptedPrivacyPolicyVersion\": \"01-JAN-2025\"}"))
            {
                Assert.Equal("Privacy", Screen(game));
            }
            // Truncated JSON is treated as if there were no preferences: privacy screen and zero
            // wins.
            using (Game1 game = Start("{\"TotalWins\": 4, \"AcceptedPriv"))
            {
                Assert.Equal("Privacy", Screen(game));
                Assert.Equal(0, Get<int>(game, "totalWins"));
            }
        }

        [Fact]
        public void PrivacyScreenScrollsWithinItsRangeAndAcceptSavesConsent()
        {
            using Game1 game = Start("{\"TotalWins\": 5}");
            // The viewport centre keeps every pointer event inside the scrollable text.
            Point text = Get<Rectangle>(game, "privacyTextViewport").Center;
            float max = Get<float>(game, "privacyMaxScroll");
            // A range above 60 means the drags of 50 and 40 below are not clamped.
            Assert.True(max > 60f);

            // A huge wheel difference clamps to the maximum; going back to 0 next is a +100000
            // difference that clamps to 0.
            Mouse(game, text, false, -100000);
            Assert.Equal(max, Scroll(game));
            Mouse(game, text, false, 0);
            Assert.Equal(0f, Scroll(game));

            Mouse(game, text, true);
            // Dragging up 50 pixels after the press scrolls the text by 50, so the content follows
            // the pointer.
            Mouse(game, text - new Point(0, 50), true);
            Assert.Equal(50f, Scroll(game));
            // Moving 450 pixels down from the last point would give 50 - 450 = -400, which clamps
            // to 0.
            Mouse(game, text + new Point(0, 400), true);
            Assert.Equal(0f, Scroll(game));
            Mouse(game, text, false);

            Touch(game, TouchLocationState.Pressed, text);
            Touch(game, TouchLocationState.Moved, text - new Point(0, 40));
            Assert.Equal(40f, Scroll(game));
            Touch(game, TouchLocationState.Released, text);

            bool acceptedWhenRaised = false;
            // Records PrivacyAccepted at the moment the event fires, so the assert checks that
            // consent is set before subscribers run.
            game.PrivacyConsentChanged += (sender, args) => acceptedWhenRaised = game.PrivacyAccepted;
            // The last mouse state was released, so this is a fresh press on the accept button.
            Mouse(game, Get<Rectangle>(game, "privacyAcceptButton").Center, true);
            Assert.True(acceptedWhenRaised);
            Assert.Equal("Menu", Screen(game));
            string saved = File.ReadAllText(PreferencesPath);
            Assert.Contains("\"AcceptedPrivacyPolicyVersion\": \"" + Version + "\"", saved);
            // Accepting keeps the win count from the earlier file rather than resetting it.
            Assert.Contains("\"TotalWins\": 5", saved);
        }

        [Fact]
        public void PrivacyExitEndsTheGame()
        {
            using Game1 game = Start();
            Assert.True(Exits(game, () => Mouse(game, Get<Rectangle>(game, "privacyExitButton").Center, true)));
        }

        [Fact]
        public void MenuStartsEachDifficultyWithAValidShuffledPuzzle()
        {
            using Game1 game = StartAccepted();
            // Each entry gives the start button, the grid size, and box height and width.
            foreach ((string button, int size, int boxRows, int boxCols) in new[] { ("easyButton", 4, 2, 2), ("mediumButton", 6, 2, 3), ("hardButton", 9, 3, 3) })
            {
                Press(game, button);
                Assert.Equal("Playing", Screen(game));
                int[,] puzzle = Get<int[,]>(game, "puzzle");
                int[,] solution = Get<int[,]>(game, "solution");
                Assert.Equal(size, solution.GetLength(0));
                Assert.Equal((boxRows, boxCols), (Get<int>(game, "boxRows"), Get<int>(game, "boxCols")));
                for (int i = 0; i < size; i++)
                {
                    Assert.Equal(Enumerable.Range(1, size), Enumerable.Range(0, size).Select(c => solution[i, c]).OrderBy(v => v));
                    Assert.Equal(Enumerable.Range(1, size), Enumerable.Range(0, size).Select(r => solution[r, i]).OrderBy(v => v));
                    // Box i sits at row (i / boxes per row) and column (i % boxes per row), in box
                    // units. For size 6 with 2x3 boxes there are 2 boxes per row, so i = 3 gives
                    // top 2 and left 3.
                    int top = i / (size / boxCols) * boxRows;
                    int left = i % (size / boxCols) * boxCols;
                    // Cell k of a box is offset k / boxCols rows and k % boxCols columns from the
                    // box corner.
                    Assert.Equal(Enumerable.Range(1, size), Enumerable.Range(0, size).Select(k => solution[top + k / boxCols, left + k % boxCols]).OrderBy(v => v));
                    for (int c = 0; c < size; c++)
                    {
                        // Every given cell matches the solution; all other cells are empty.
                        Assert.True(puzzle[i, c] == 0 || puzzle[i, c] == solution[i, c]);
                    }
                }
                Press(game, "homeButton");
                Assert.Equal("Menu", Screen(game));
            }
        }

        [Fact]
        public void MenuPrivacyButtonFallsBackToTheInAppScreenAndExitEndsTheGame()
        {
            using Game1 game = StartAccepted();
            string path = Environment.GetEnvironmentVariable("PATH");
            // While PATH points at the temp data folder, no program can be found by a PATH search;
            // PATH is restored in the finally block even if the press throws.
            Environment.SetEnvironmentVariable("PATH", dataHome);
            try
            {
                Press(game, "privacyMenuButton");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // With nothing found, the privacy policy opens on the in-app screen.
            Assert.Equal("Privacy", Screen(game));
            Mouse(game, Get<Rectangle>(game, "privacyAcceptButton").Center, true);
            Assert.True(Exits(game, () => Press(game, "exitButton")));
        }

        [Fact]
        public void PlayMarksWrongEntriesAndClearResetAndHomeWork()
        {
            using Game1 game = StartAccepted();
            Press(game, "easyButton");
            int[,] board = Get<int[,]>(game, "board");
            int[,] solution = Get<int[,]>(game, "solution");
            // These arrays are read once, so the asserts below assume the game edits them in place
            // rather than replacing them.
            bool[,] wrong = Get<bool[,]>(game, "wrongCells");
            (int row, int col) = FirstCell(game, false);
            int right = solution[row, col];

            SelectCell(game, row, col);
            // right % 4 + 1 always differs from right within 1..4, for example 4 gives 1 and 2
            // gives 3.
            PressNumber(game, right % 4 + 1);
            Assert.True(wrong[row, col]);
            PressNumber(game, right);
            Assert.False(wrong[row, col]);
            Assert.Equal(right, board[row, col]);

            PressNumber(game, right % 4 + 1);
            // Clear empties the cell and also drops its wrong flag.
            Press(game, "clearButton");
            Assert.Equal(0, board[row, col]);
            Assert.False(wrong[row, col]);

            (int givenRow, int givenCol) = FirstCell(game, true);
            int given = board[givenRow, givenCol];
            SelectCell(game, givenRow, givenCol);
            // A given cell ignores both number entry and clear.
            PressNumber(game, given % 4 + 1);
            Press(game, "clearButton");
            Assert.Equal(given, board[givenRow, givenCol]);

            SelectCell(game, row, col);
            PressNumber(game, right);
            Press(game, "resetButton");
            // Assert.Equal compares 2D arrays element by element, so reset must restore every cell
            // to the puzzle.
            Assert.Equal(Get<int[,]>(game, "puzzle"), board);

            Press(game, "homeButton");
            Assert.Equal("Menu", Screen(game));
        }

        [Fact]
        public void SolvingTheBoardCountsOneWinAndTheWinPanelWorks()
        {
            using Game1 game = StartAccepted();
            Press(game, "easyButton");
            SolveWithButtons(game);
            Assert.True(Get<bool>(game, "gameWon"));
            Assert.Equal(1, Get<int>(game, "totalWins"));

            (int row, int col) = FirstCell(game, false);
            SelectCell(game, row, col);
            // Entering a number after the win does not count a second win.
            PressNumber(game, Get<int[,]>(game, "solution")[row, col]);
            Assert.Equal(1, Get<int>(game, "totalWins"));
            // The win is saved immediately, and the consent version stays in the file next to it.
            string saved = File.ReadAllText(PreferencesPath);
            Assert.Contains("\"TotalWins\": 1", saved);
            Assert.Contains("\"AcceptedPrivacyPolicyVersion\": \"" + Version + "\"", saved);

            Press(game, "winNextPuzzleButton");
            Assert.False(Get<bool>(game, "gameWon"));
            Assert.Equal(Get<int[,]>(game, "puzzle"), Get<int[,]>(game, "board"));
            // The next puzzle starts from its own givens and has at least one empty cell.
            Assert.Contains(0, Get<int[,]>(game, "board").Cast<int>());

            SolveWithButtons(game);
            Press(game, "winHomeButton");
            Assert.Equal("Menu", Screen(game));
            // The second solve adds one more win, so wins are counted per puzzle.
            Assert.Equal(2, Get<int>(game, "totalWins"));
        }

        [Fact]
        public void SafeAreaMovesTheBoardAndHeaderOnlyWhenItChanges()
        {
            using Game1 game = StartAccepted();
            int boardTop = Get<int>(game, "offsetY");
            int headerTop = Get<Rectangle>(game, "gameHeaderCard").Y;

            game.SetSafeArea(30, 10);
            // The first argument moves the board and the header card down by the same 30 pixels.
            Assert.Equal(boardTop + 30, Get<int>(game, "offsetY"));
            Assert.Equal(headerTop + 30, Get<Rectangle>(game, "gameHeaderCard").Y);

            Texture2D header = Get<Texture2D>(game, "gameHeaderTexture");
            object sparks = Get<object>(game, "menuSparks");
            // Repeating identical values keeps the same header texture and sparks objects, so
            // nothing is rebuilt when the safe area does not change.
            game.SetSafeArea(30, 10);
            Assert.Same(header, Get<Texture2D>(game, "gameHeaderTexture"));
            Assert.Same(sparks, Get<object>(game, "menuSparks"));
        }
    }
}
