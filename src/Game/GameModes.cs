namespace RoadTrip2017.Game
{
    /// <summary>
    /// How a level is played. Scene modes play a hidden-object scene; puzzle modes load the puzzle
    /// scene named by FileName, taking their layout from the level's resource path.
    /// </summary>
    public enum GameMode
    {
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        Word,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Silhouette)]
        Silhouette,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        Scramble,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        MissingLetters,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        Riddle,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        NightWord,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Silhouette)]
        NightSilhouette,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        NightScramble,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        NightMissingLetters,
        [GameMode(GameModeType.Scene, SceneMode = SceneMode.Word)]
        NightRiddle,
        [GameMode(GameModeType.Puzzle, UseResourcePath = true, FileName = "match3")]
        Match3,
        [GameMode(GameModeType.Puzzle, UseResourcePath = true, FileName = "mahjong")]
        Mahjong,
        [GameMode(GameModeType.Puzzle, UseResourcePath = true, FileName = "blockSlide")]
        BlockSlide,
        [GameMode(GameModeType.Puzzle, FileName = "spotTheDifference")]
        SpotTheDifference
    }

    public enum GameModeType
    {
        Scene,
        Puzzle
    }

    /// <summary>
    /// How a hidden-object scene lists its items: by word or by silhouette.
    /// </summary>
    public enum SceneMode
    {
        Word,
        Silhouette
    }

    /// <summary>
    /// The puzzles of the bonus map. GameManager casts these to GameMode, so each value equals its
    /// GameMode twin.
    /// </summary>
    public enum PuzzleMode
    {
        Match3 = GameMode.Match3,
        Mahjong = GameMode.Mahjong,
        BlockSlide = GameMode.BlockSlide
    }
}
