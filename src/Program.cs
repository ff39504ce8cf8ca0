namespace SudokuGame;

/// <summary>
/// Класс <c>Program</c>
/// Определяет главный метод
/// для запуска приложения
/// </summary>
class Program
{
    /// <summary>
    /// Точка входа в приложение
    /// </summary>
    static void Main(string[] args)
    {
        // Disposing after Run returns releases the game's resources.
        using var game = new Game1();
        // Blocks until the window closes.
        game.Run();
    }
}
