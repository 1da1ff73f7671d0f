/*
 * Picks an index at random, with each index's chance proportional to its weight.
 */
using UnityEngine;

public class RandomUtil
{
    public RandomUtil()
    {
    }

    public static int Choose(float[] chances)
    {
        float sum = 0f;

        foreach (float chance in chances) {
            sum += chance;
        }

        // Example: weights {1, 3} give a sum of 4. A roll of 2.5 is not below 1, so it drops to
        // 1.5, which is below 3, and index 1 is chosen.
        float rand = Random.value * sum;

        for (var index = 0; index < chances.Length; index++) {
            var chance = chances[index];
            if (rand < chance)
                return index;
            rand -= chance;
        }

        // Reached when no weight exceeds the remaining roll, as with all-zero weights or a roll
        // equal to the sum. It returns the last index, or -1 for an empty array.
        return chances.Length - 1;
    }
}
