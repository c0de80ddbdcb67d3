/*
 * Runs three independent checks against the running game and its helpers. The first is that the
 * full-game unlock is kept in PlayerPrefs under "iap.store" in a form that hides the product id
 * and counts only for that id. The second is that resetting a player's data deletes their files
 * and zeroes their settings, with an opt-out that keeps the bonus puzzle flag. The third covers
 * the angle and segment math of MathUtils. Tests that need the game start it through Play, and the
 * using declaration quits it when the test ends.
 */
using System.IO;
using Host;
using LordaDex;
using Newtonsoft.Json.Linq;
using RoadTrip2017.Game;
using RoadTrip2017.IAP;
using RoadTrip2017.User;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MiscTests
    {
        [Fact]
        public void PurchaseIsKeptEncryptedAndCountsOnlyForItsProduct()
        {
            using var play = new Play();
            // A fresh data folder starts with no purchase recorded.
            Assert.False(InAppPurchaseStore.GetIsFullGameUnlockPurchased("unlock"));

            InAppPurchaseStore.SetIsFullGameUnlockPurchased("unlock");
            Assert.True(InAppPurchaseStore.GetIsFullGameUnlockPurchased("unlock"));
            Assert.False(InAppPurchaseStore.GetIsFullGameUnlockPurchased("other"));
            // The raw stored string must not hold the product id in the clear.
            Assert.DoesNotContain("unlock", PlayerPrefs.GetString("iap.store"));

            // Plain text written straight into the slot does not count as a purchase, and an
            // encrypted value for another id does not unlock this one.
            PlayerPrefs.SetString("iap.store", "unlock");
            Assert.False(InAppPurchaseStore.GetIsFullGameUnlockPurchased("unlock"));
            PlayerPrefs.SetString("iap.store", AvoEx.AesEncryptor.Encrypt("other"));
            Assert.False(InAppPurchaseStore.GetIsFullGameUnlockPurchased("unlock"));
        }

        [Fact]
        public void ResetPlayerDataDeletesThePlayersFilesAndKeepsTheBonusUnlockWhenAsked()
        {
            using var play = new Play();
            var gameManager = Play.Find<GameManager>("gameManager");
            var userSettings = (UserSettings)gameManager.Get("userSettings");
            var folder = play.ProfileFolder;
            var items = Path.Combine(folder, "diner_special.json");
            File.WriteAllText(items, "{}");
            userSettings.TotalScore = 500;
            userSettings.IsBonusPuzzlesUnlocked = true;
            // The settings are written to disk first, so the reset below has a non-zero score and
            // a set bonus flag to act on.
            userSettings.Save(folder);

            // With false the bonus flag survives the reset, and the call with no argument below
            // clears it. In both cases the score saved as 500 comes back as 0 and the extra JSON
            // file is gone.
            gameManager.ResetPlayerData(false);
            Assert.False(File.Exists(items));
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(folder, "user_settings.json")));
            Assert.Equal(0, (int)saved["totalScore"]);
            Assert.True((bool)saved["isBonusPuzzlesUnlocked"]);

            gameManager.ResetPlayerData();
            saved = JObject.Parse(File.ReadAllText(Path.Combine(folder, "user_settings.json")));
            Assert.False((bool)saved["isBonusPuzzlesUnlocked"]);
        }

        [Fact]
        public void MathUtilsAnglesAndIntersections()
        {
            // The sign follows the axis: right to forward is -90 degrees about up and +90 degrees
            // about down.
            Assert.Equal(-90f, MathUtils.AngleSigned(Vector3.right, Vector3.forward, Vector3.up), 3);
            Assert.Equal(90f, MathUtils.AngleSigned(Vector3.right, Vector3.forward, Vector3.down), 3);
            // AngleClamp wraps into (-180, 180]: 190 becomes -170, 180 stays, and -550 + 720 gives
            // 170. AngleClampZero wraps into [0, 360] and keeps 360 itself.
            Assert.Equal(-170f, MathUtils.AngleClamp(190f));
            Assert.Equal(180f, MathUtils.AngleClamp(180f));
            Assert.Equal(170f, MathUtils.AngleClamp(-550f));
            Assert.Equal(330f, MathUtils.AngleClampZero(-30f));
            Assert.Equal(360f, MathUtils.AngleClampZero(360f));

            // The point starts at (-1, -1) so an untouched result can be told apart; the diagonals
            // of the square from (0, 0) to (2, 2) cross at (1, 1).
            var at = new Vector2(-1, -1);
            Assert.True(MathUtils.LineIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), ref at));
            Assert.Equal(1f, at.x, 3);
            Assert.Equal(1f, at.y, 3);

            // segments whose lines cross outside them, and parallel segments, don't intersect; the point is left as it was
            at = new Vector2(-1, -1);
            Assert.False(MathUtils.LineIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(3, 0), new Vector2(4, -1), ref at));
            Assert.False(MathUtils.LineIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), ref at));
            Assert.Equal(new Vector2(-1, -1), at);
        }
    }
}
