/*
 * Static helpers: a level-to-points formula, plus packing a challenge run into one number and
 * unpacking it. GetChallengeScore puts the floor in the ten-millions place, subtracts ten times
 * the seconds and adds a character code from 1 to 4 in the units digit. ExtractChallengeScore
 * reverses this. When the decoded values fail its checks, it zeroes the floor and sets seconds to
 * 999999.
 */
using UnityEngine;

public class GameUtility {

    public static float GetLevelPoint(int level) {
        // This equals level × 2.3; level 10 gives 23.
        return level * 1.3f + level;
    }

    public static double GetChallengeScore(int floor, int seconds, Character character) {
        double score = floor;
        double cmod = 0;
        for (int i = 0; i < 7; i++) {
            // Example: floor 12, 300 seconds, Louisa gives 120000000 − 3000 + 3 = 119997003.
            score *= 10;
        }
        score -= (seconds*10);
        switch (character) {
            case Character.Edna: cmod = 1; break;
            case Character.Alaster: cmod = 2; break;
            case Character.Louisa: cmod = 3; break;
            case Character.Soul: cmod = 4; break;
        }
        score  += cmod;
        return score;
    }

    public static void ExtractChallengeScore(double score, out int floor, out int seconds, out Character character) {
        bool wasCheated = false;
        double t = score;
        double cm = t % 10;
        t -= cm;
        // Decoding 119997003: cm 3, t 119997000, f = floor(11.9997) + 1 = 12, s = (120000000 −
        // 119997000) / 10 = 300. This round trip holds for seconds from 1 through 999999.
        double f = System.Math.Floor(t / 10000000)+1;
        double s = ((f*10000000)-t)/10;
        if (s < 0) {
            wasCheated = true;
        }
        // Example: floor 100 reached in 300 seconds is rejected at i 2, since 100 ≥ 100 and 300 ≤
        // 400.
        for (int i = 0; i < 10; i++) {
            // Rejects a run that reaches floor 50·i or more within 200·i seconds, for i from 0 to
            // 9. With i at 0 it rejects a run of no seconds.
            if (f >= 50*i && s <= 200*i) {
                wasCheated = true;
            }
        }

        floor = (int)f;
        seconds = (int)s;

        // A units digit other than 1 to 4 marks the score as cheated and yields Gate.
        switch ((int)cm) {
            case 1: character = Character.Edna; break;
            case 2: character = Character.Alaster; break;
            case 3: character = Character.Louisa; break;
            case 4: character = Character.Soul; break;
            default:
                wasCheated = true;
                character = Character.Gate;
                break;
        }

        if (wasCheated) {
            score = 0;
            floor = 0;
            seconds = 999999;
        }
    }
}
