/*
 * Layout variant that halves the game difficulty, rounding up: game levels 1 and 2 match 1, and
 * levels 3 and 4 match 2.
 */
using UnityEngine;

public class rcObstacleLayoutCheckpoint : rcObstacleLayout
{
    public override bool IsCompatableWithDifficulty(int gameDifficultyLevel)
    {
        int mapped = (int)((gameDifficultyLevel + 1) / 2.0f);
        return (mapped == difficulityLevel);
    }
}
