/*
 * Plays the level from the loading screen on: each test calls Game.ToLevel, which restarts the
 * game with a fresh PlayerPrefs file and a seeded Random, then drives it with typed hold, tap and
 * wait commands and checks the HUD, the active objects, the last sound and PlayerPrefs. The
 * private helpers find the player, its health bar and the enemies by object name and read enemy
 * health through child order, so the tests depend on those names and that hierarchy.
 * ThrowMailBoxAtTheWalkers is the shared setup for the round-end and item tests, which expect it
 * to leave one of the three enemies. Tests on dropped items pass their own seed, which Game.Start
 * hands to Random.InitState.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level, played by taps from the loading screen on.</summary>
public class LevelTests
{
    private static GameObject Player => Game.Find("Player");
    /// <summary>
    /// The health bar reads 1 when full; a walking enemy's hit is expected to take 0.1 off it.
    /// </summary>
    private static float Health => Game.Value("Player Health");

    // The walking enemy nearest to the player.
    private static GameObject Enemy => Engine.Objects.Where(o => o.name == "Enemy" && o.activeInHierarchy).OrderBy(o => o.transform.position.x).First();

    /// <summary>
    /// Reads the enemy's health as the x scale of its first grandchild, a fraction where 1 is full;
    /// ComboAttackHurtsEnemiesInReach expects 1 - damage / 100 after one hit, so 100 damage empties
    /// it.
    /// </summary>
    private static float EnemyHealth(GameObject enemy) => enemy.transform.GetChild(0).GetChild(0).localScale.x;

    // Walks to the mail box, lifts it and throws it through both walking enemies.
    private static void ThrowMailBoxAtTheWalkers() => Game.Run("hold Right 0.5", "tap Hold", "tap Hold", "wait 1");

    [Fact]
    public void HudShowsTheLevelAtStart()
    {
        Game.ToLevel();
        Assert.Equal("Lv: 1", Game.Text("Level Text"));
        Assert.Equal("0", Game.Text("Coin Text"));
        // With no CharacterCurrent saved the ribbon is character 0's;
        // ShopBuysAndChoosesACharacterThatTheLevelShows expects ribbon 1 after choosing character
        // 1.
        Assert.Equal("ribbon 0", Game.Find("Ribbon").GetComponent<Image>().sprite.name);
        Assert.Equal("3 / 3", Game.Text("Enemy Text"));
        Assert.Equal(1, Health);
    }

    [Fact]
    public void PlayerWalksAndTheCameraFollowsWithinItsBounds()
    {
        Game.ToLevel();
        // One second of walking right brings the player to about x = 4; the following camera is
        // expected between 1 and 4, and a positive x scale means the player faces right.
        Game.Run("hold Right 1");
        Assert.InRange(Game.X("Player"), 3.9f, 4.1f);
        Assert.InRange(Game.X("Main Camera"), 1, 4);
        Assert.True(Player.transform.localScale.x > 0);

        // Holding left for four seconds flips the x scale negative and leaves the player near -7,
        // while the camera stops at 0 and no longer follows, which marks its left bound.
        Game.Run("hold Left 4", "wait 1");
        Assert.True(Player.transform.localScale.x < 0);
        Assert.InRange(Game.X("Player"), -7.1f, -6.9f);
        Assert.Equal(0, Game.X("Main Camera"));
    }

    [Fact]
    public void ComboAttackHurtsEnemiesInReach()
    {
        Game.ToLevel();
        // The first tap comes before the enemies have walked into reach, so the miss sound plays;
        // after 2.5 s the enemy with the lowest x is in reach and the same tap plays the hit
        // sound.
        Game.Run("tap Attack");
        Assert.Equal("miss at volume 1", Engine.lastSound);

        Game.Run("wait 2.5", "tap Attack");
        Assert.Equal("hit at volume 1", Engine.lastSound);
        GameObject enemy = Enemy;
        // The damage shown on the enemy's text comes off a health of 100: a damage of 15, for
        // example, leaves a health scale of 0.85.
        int damage = int.Parse(enemy.GetComponentInChildren<Text>().text);
        Assert.Equal(1 - damage / 100f, EnemyHealth(enemy), 3);
        Assert.True(Game.Shown("Hit Effect"));
    }

    [Fact]
    public void ComboChainFollowsTheTapTiming()
    {
        Game.ToLevel();
        Animator animator = Player.GetComponent<Animator>();
        // Press waits the given seconds, taps Attack and returns the combo step the player's
        // animator is left on.
        int Press(string wait) { Game.Run("wait " + wait, "tap Attack"); return animator.GetInteger("Combo"); }

        // Expected steps: a first tap gives 0, a tap 0.5 s later moves on to 1, a tap only 0.1 s
        // later leaves it at 1, gaps of 0.4 s and 0.5 s reach 2 and 3, the tap after step 3 starts
        // over at 0, a 0.34 s gap still counts, and a 0.9 s gap starts over at 0.
        Assert.Equal(0, Press("1"));
        Assert.Equal(1, Press("0.5"));
        Assert.Equal(1, Press("0.1"));
        Assert.Equal(2, Press("0.4"));
        Assert.Equal(3, Press("0.5"));
        Assert.Equal(0, Press("0.5"));
        Assert.Equal(1, Press("0.34"));
        Assert.Equal(0, Press("0.9"));
    }

    [Fact]
    public void ComboDamageGrowsWithTheChainDoublesOnCriticalsAndStopsAtTheHealthLeft()
    {
        Game.ToLevel();
        // The wait brings the lowest-x enemy into reach first, so all four taps land on that one
        // enemy.
        Game.Run("wait 2.5");
        PlayerController player = Player.GetComponent<PlayerController>();
        GameObject enemy = Enemy;
        Text text = enemy.GetComponentInChildren<Text>();

        // With critical set to -1 the hit is expected to be plain; with 99 it is expected to be
        // critical, flagged on the damage text's animator.
        player.Set("critical", -1);
        Game.Run("tap Attack");
        Assert.Equal("15", text.text);
        Assert.False(text.GetComponent<Animator>().GetBool("Critical"));

        player.Set("critical", 99);
        Game.Run("wait 0.5", "tap Attack");
        Assert.Equal("45", text.text);
        Assert.True(text.GetComponent<Animator>().GetBool("Critical"));

        player.Set("critical", -1);
        Game.Run("wait 0.5", "tap Attack");
        Assert.Equal("33", text.text);
        Game.Run("wait 0.5", "tap Attack");
        // Trace: 15 + 45 + 33 = 93 of the enemy's 100, so the fourth hit is expected to show only
        // the 7 left rather than its full chain damage, and to empty the health scale to 0.
        Assert.Equal("7", text.text);
        Assert.Equal(0, EnemyHealth(enemy));
    }

    [Fact]
    public void SkillsHitTheirCirclesAndCoolDown()
    {
        Game.ToLevel();
        Game.Run("wait 2.5");
        GameObject enemy = Enemy;
        Game.Run("tap Skill0");
        Assert.True(Game.Shown("Unique Skill Effect"));
        // Skill0 takes 0.4 of the enemy's health (1 to 0.6), and its cooldown overlay fills to 1
        // once it is used.
        Assert.Equal(0.6f, EnemyHealth(enemy), 3);
        Assert.Equal(1, Game.Find("Cooldown0").GetComponent<Image>().fillAmount);

        Game.Run("tap Skill2");
        Assert.True(Game.Shown("Jump Attack Effect"));
        // Skill2 takes 0.5 more, leaving 0.1, and Skill1 then finishes the enemy with its own
        // sound.
        Assert.Equal(0.1f, EnemyHealth(enemy), 3);
        Game.Run("tap Skill1");
        Assert.True(Game.Shown("AOE Skill Effect"));
        Assert.Equal("aoe at volume 1", Engine.lastSound);
        Assert.Equal(0, EnemyHealth(enemy));
    }

    [Fact]
    public void SkillIsRefusedDuringItsCooldownAndPauseHoldsTheCooldown()
    {
        Game.ToLevel();
        Game.Run("wait 2.5", "tap Skill0", "wait 0.5");
        GameObject enemy = Enemy;
        float health = EnemyHealth(enemy);
        // Skill0 used 0.5 s earlier is still cooling down, so this tap must leave the enemy's
        // health unchanged.
        Game.Run("tap Skill0");
        Assert.Equal(health, EnemyHealth(enemy));

        Game.Run("tap Pause");
        Assert.True(Game.Shown("Pause Dialog"));
        float x = enemy.transform.position.x;
        // Five seconds pass behind the pause dialog; the overlay is expected to read 1 afterwards
        // and the enemy not to have moved, so the pause holds both game time and the cooldown.
        Game.Run("wait 5");
        Assert.Equal(1, Game.Find("Cooldown0").GetComponent<Image>().fillAmount);
        Assert.Equal(x, enemy.transform.position.x);

        Game.Run("tap Pause", "wait 0.6");
        Assert.False(Game.Shown("Pause Dialog"));
        // 0.6 s after unpausing the overlay is expected at 2/3, a third of the cooldown gone; two
        // more seconds are enough for Skill0 to hit again.
        Assert.Equal(2 / 3f, Game.Find("Cooldown0").GetComponent<Image>().fillAmount, 3);
        Game.Run("wait 2", "tap Skill0");
        Assert.True(EnemyHealth(enemy) < health);
    }

    [Fact]
    public void EnemiesWalkToThePlayerAndAttackInReach()
    {
        Game.ToLevel();
        // Until returns true once the first enemy hit lands within 5 s; that enemy has then
        // stopped between x = 1 and 2, and the hit took 0.1.
        Assert.True(Game.Until(() => Health < 1, 5));
        Assert.InRange(Game.X("Enemy"), 1, 2);
        Assert.Equal(0.9f, Health, 3);
        // No second hit by 1.4 s after the first but one by 1.6 s, so the enemy's attacks are
        // expected between 1.4 and 1.6 s apart.
        Game.Run("wait 1.4");
        Assert.Equal(0.9f, Health, 3);
        Game.Run("wait 0.2");
        Assert.Equal(0.8f, Health, 3);
    }

    [Fact]
    public void BomberDropsBombsThatExplodeOnTheGroundOrOnThePlayer()
    {
        Game.ToLevel();
        ThrowMailBoxAtTheWalkers();
        // After the throw a bomb is expected within 3 s and an explosion within 2 more, with the
        // bomb gone and the player, standing away from it, still at full health.
        Assert.True(Game.Until(() => Game.Shown("Bomb"), 3));
        Assert.True(Game.Until(() => Game.Shown("Explosion"), 2));
        Assert.False(Game.Shown("Bomb"));
        Assert.Equal(1, Health);

        // Walking right puts the player where the bombs fall; one landing on the player is
        // expected to take 0.15.
        Game.Run("hold Right 2");
        Assert.True(Game.Until(() => Health < 1, 8));
        Assert.Equal(0.85f, Health, 3);
    }

    [Fact]
    public void LastEnemyDeathWinsTheRound()
    {
        Game.ToLevel();
        ThrowMailBoxAtTheWalkers();
        Assert.Equal("1 / 3", Game.Text("Enemy Text"));
        // The two enemies killed by the box each leave a coin or a potion, and their kills fill
        // the fury bar to 1.
        Assert.Equal(2, Engine.Objects.Count(o => o.activeInHierarchy && (o.name == "Coin" || o.name == "Potion")));
        Assert.Equal(1, Game.Value("Fury Bar"));
        Assert.False(Game.Shown("Win Dialog"));

        // Walking right brings the last enemy within the ultimate's reach; its death shows the win
        // dialog and saves LevelUnlock as 1.
        Game.Run("hold Right 1", "tap Ultimate", "wait 0.3");
        Assert.Equal("0 / 3", Game.Text("Enemy Text"));
        Assert.True(Game.Shown("Win Dialog"));
        Assert.Equal(1, PlayerPrefs.GetInt("LevelUnlock"));
        float health = Health;
        // Once the round is won the player takes no damage: 50 damage leaves the bar where it was.
        Player.GetComponent<PlayerController>().TakeDamage(50);
        Assert.Equal(health, Health);

        Game.Run("tap Next", "wait 0.1");
        Assert.Equal("Lv: 2", Game.Text("Level Text"));
        Assert.Equal("3 / 3", Game.Text("Enemy Text"));
    }

    [Fact]
    public void UnlockOnlyRisesAndTheLastLevelWrapsToTheFirst()
    {
        Game.ToLevel();
        // With the unlock already at 5 and level index 29, winning is expected to wrap
        // currentLevel to 0 and to leave the saved unlock at 5.
        PlayerPrefs.SetInt("LevelUnlock", 5);
        GameManager.instance.currentLevel = 29;
        ThrowMailBoxAtTheWalkers();
        Game.Run("hold Right 1", "tap Ultimate", "wait 0.3");
        Assert.True(Game.Shown("Win Dialog"));
        Assert.Equal(0, GameManager.instance.currentLevel);
        Assert.Equal(5, PlayerPrefs.GetInt("LevelUnlock"));
    }

    [Fact]
    public void ItemsGiveCoinsFromTheLevelsRangeAndHeal()
    {
        // Seed 2 makes the drops a potion and, further right, a coin; setting currentHealth to 50
        // leaves the potion room to heal.
        Game.ToLevel(seed: 2);
        ThrowMailBoxAtTheWalkers();
        Player.GetComponent<PlayerController>().Set("currentHealth", 50);
        Game.Run("hold Right 1.6");
        Assert.False(Game.Shown("Potion"));
        Assert.Equal(0.8f, Health, 3);
        Assert.Equal("potion at volume 1", Engine.lastSound);

        Game.Run("hold Right 1");
        Assert.False(Game.Shown("Coin"));
        // The coin's value is expected from 25 to 49, level 1's range (ScreenTests reads minCoin
        // 25 and maxCoin 50), with 50 itself never given; the total is saved at once as CoinTotal.
        int coins = int.Parse(Game.Text("Coin Text"));
        Assert.InRange(coins, 25, 49);
        Assert.Equal(coins, PlayerPrefs.GetInt("CoinTotal"));
    }

    [Fact]
    public void LoadingSceneLoadedAgainLeavesOneGameManagerToCountCoins()
    {
        // The loading scene is loaded a second time after the first load has finished; coins
        // picked up later are expected to be counted once, with GameManager.instance, the coin
        // text and CoinTotal all agreeing.
        Game.Start(seed: 2);
        Game.Run("wait 2.2");
        Application.LoadLevel((int)Scenes.Loading);
        Game.Run("wait 2.3", "tap Play", "wait 0.1", "tap Level1", "wait 0.1");
        ThrowMailBoxAtTheWalkers();
        Game.Run("hold Right 2.6");
        Assert.InRange(GameManager.instance.currentCoin, 25, 49);
        Assert.Equal(GameManager.instance.currentCoin.ToString(), Game.Text("Coin Text"));
        Assert.Equal(GameManager.instance.currentCoin, PlayerPrefs.GetInt("CoinTotal"));
    }

    [Fact]
    public void PotionHealsNoMoreThanFull()
    {
        Game.ToLevel(seed: 4);
        ThrowMailBoxAtTheWalkers();
        Player.GetComponent<PlayerController>().Set("currentHealth", 90);
        // From 90 the potion would pass full health; the bar is expected to stop at 1.
        Game.Run("hold Right 1.6");
        Assert.Equal(1, Health);
    }

    [Fact]
    public void ItemsVanishAfterTheirLifeTimeEachTimeTheyAreSpawned()
    {
        // Seed 5 gives a coin from the box kills that is gone 8 s later; the ultimate's kill drops
        // a second coin that must also vanish after 8 s, so each spawn gets its own lifetime.
        Game.ToLevel(seed: 5);
        ThrowMailBoxAtTheWalkers();
        Assert.True(Game.Shown("Coin"));
        Game.Run("wait 8");
        Assert.False(Game.Shown("Coin"));

        Game.Run("hold Right 1", "tap Ultimate");
        Assert.True(Game.Until(() => Game.Shown("Coin"), 1));
        Game.Run("wait 8");
        Assert.False(Game.Shown("Coin"));
    }

    [Fact]
    public void MailBoxIsLiftedAndThrownAtTheEnemies()
    {
        Game.ToLevel();
        // The copy at x = -5 lies away from the player's path, to check that only the box the
        // player reached is lifted and thrown.
        GameObject box = Game.Find("Mail Box"), other = Object.Instantiate(box, new Vector3(-5, 0.5f, 0), Quaternion.identity);
        // The Hold button appears only once the player has walked up to a box.
        Assert.False(Game.Shown("Hold"));
        Game.Run("hold Right 0.5");
        Assert.True(Game.Shown("Hold"));
        Game.Run("tap Hold", "wait 0.1");
        // Once lifted the box is expected at the Hand's height and, after the player walks left,
        // at its x, so it moves with the hand.
        Assert.Equal(Game.Find("Hand").transform.position.y, box.transform.position.y, 3);
        Game.Run("hold Left 0.25");
        Assert.Equal(Game.X("Hand"), box.transform.position.x, 3);

        // A short step right turns the player back toward the enemies before the throw.
        Game.Run("hold Right 0.02", "tap Hold", "wait 1");
        Assert.Equal("1 / 3", Game.Text("Enemy Text"));
        Assert.False(box.activeInHierarchy);
        Assert.Equal(-5, other.transform.position.x, 3);
        Assert.True(other.activeInHierarchy);
        Assert.False(Game.Shown("Hold"));
    }

    [Fact]
    public void CarriedMailBoxDropsWhenThePlayerIsHit()
    {
        Game.ToLevel();
        Game.Run("hold Right 0.5", "tap Hold");
        // With the box held the player is expected to be hit within 5 s; the hit detaches the box
        // from the hand and hides Hold, and the dropped box is gone 0.5 s later.
        Assert.True(Game.Until(() => Health < 1, 5));
        Assert.Null(Game.Find("Mail Box").transform.parent);
        Assert.False(Game.Shown("Hold"));
        Game.Run("wait 0.5");
        Assert.False(Game.Shown("Mail Box"));
    }

    [Fact]
    public void MailBoxLeftAloneGoesAfterFifteenSeconds()
    {
        Game.ToLevel();
        // Still there at 14.9 s and gone by 15.4 s, so an untouched box is expected to last about
        // fifteen seconds.
        Game.Run("wait 14.9");
        Assert.True(Game.Shown("Mail Box"));
        Game.Run("wait 0.5");
        Assert.False(Game.Shown("Mail Box"));
    }

    [Fact]
    public void UltimateKillsTheEnemiesInItsBox()
    {
        Game.ToLevel();
        // A furyShare of 1 is expected to let the three skills' kill fill the fury bar, so the
        // Ultimate button shows after them.
        Game.Find("Level Controller").GetComponent<LevelController>().Set("furyShare", 1f);
        Game.Run("wait 2.5", "tap Skill0", "tap Skill2", "tap Skill1", "wait 0.2");
        Assert.Equal("2 / 3", Game.Text("Enemy Text"));
        Assert.True(Game.Shown("Ultimate"));

        // The tap hides the button and empties the fury bar at once; the kill lands within 0.2 s,
        // and the bomber is expected to survive it.
        Game.Run("tap Ultimate");
        Assert.False(Game.Shown("Ultimate"));
        Assert.True(Game.Shown("Ultimate Effect"));
        Assert.Equal(0, Game.Value("Fury Bar"));
        Game.Run("wait 0.2");
        Assert.Equal("1 / 3", Game.Text("Enemy Text"));
        Assert.True(Game.Shown("Bomber"));
    }

    [Fact]
    public void DeathLosesTheRoundAndStopsTheEnemies()
    {
        Game.ToLevel();
        // At 5 health the next enemy hit is expected to be fatal within 5 s, leaving the bar at 0
        // and playing the death sound.
        Player.GetComponent<PlayerController>().Set("currentHealth", 5);
        Assert.True(Game.Until(() => Game.Shown("Lose Dialog"), 5));
        Assert.Equal(0, Health);
        Assert.Equal("player dead at volume 1", Engine.lastSound);
        Game.Run("wait 1");
        // Places lists the x of every active object tagged Enemy; equal lists 1 s and 5 s after
        // the death show the enemies stopped, and no bomb is expected.
        string Places() => string.Join(" ", Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "Enemy").Select(o => o.transform.position.x));
        string places = Places();
        Game.Run("wait 4");
        Assert.Equal(places, Places());
        Assert.False(Game.Shown("Bomb"));

        // Replay restarts the level with all three enemies and closes the dialog.
        Game.Run("tap Replay", "wait 0.1");
        Assert.Equal("3 / 3", Game.Text("Enemy Text"));
        Assert.False(Game.Shown("Lose Dialog"));
    }

    [Fact]
    public void HitsShakeTheCamera()
    {
        Game.ToLevel();
        Assert.True(Game.Until(() => Health < 1, 5));
        // The camera rests at y = 2; just after a hit it is off that height, and 0.5 s later it is
        // back.
        Assert.NotEqual(2, Game.Find("Main Camera").transform.position.y);
        Game.Run("wait 0.5");
        Assert.Equal(2, Game.Find("Main Camera").transform.position.y);
    }
}
