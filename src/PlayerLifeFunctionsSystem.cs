/*
 * Tracks the player's health, food and drink as clamped bars. Each Update drains food and drink by
 * time, difficulty and time scale. While either bar is empty it damages health and shows a
 * one-time notification, and on zero health it picks a death message and hands over to the UI.
 * Food, drink and healing go through add methods that divide by the difficulty value, while shark
 * damage multiplies by it. Die resets the player through other systems and clears the stored
 * cause.
 */
using System;
using UnityEngine.SceneManagement;
using System.IO;



using UnityEngine;




/// <summary>
/// A bar starts at 75 of 100; add clamps to 0..max and replaces NaN with 50, while set and
/// setIfLower do not clamp.
/// </summary>
public class LifeBar {

    public float max;
    public float cur;
    
    public LifeBar() {
        max = 100;
        cur = 75;
    }
    public float getFrac() {
        return cur / max;
    }
    public void set(float f) {
        cur = f;
    }
    public void add(float f) {
        cur += f;
        if (cur > max) {
            cur = max;
        }
        if (cur < 0) {
            cur = 0;
        }
        if (Single.IsNaN(cur)) {
            cur = 50;
        }
    }
    /// <summary>
    /// An exact zero test works because add clamps negatives to 0.
    /// </summary>
    public bool isZero() {
        if (cur == 0)
            return true;
        return false;
    }

    /// <summary>
    /// Only ever raises the value: with cur 30, setIfLower(50) gives 50 and setIfLower(20) leaves
    /// 30.
    /// </summary>
    public void setIfLower(float f) {
        if (cur < f) {
            cur = f;
        }
    }

    /// <summary>
    /// Max is written before cur, the order readBinary expects.
    /// </summary>
    public void writeBinary(BinaryWriter bw) {
        bw.Write(max);
        bw.Write(cur);
    }

    public void readBinary(BinaryReader br) {
        max = br.ReadSingle();
        cur = br.ReadSingle();
    }
}

public class PlayerLifeFunctionsSystem : ISystem {


    [HideInInspector]
    public LifeBar health = new LifeBar();
    [HideInInspector]
    public LifeBar food = new LifeBar();
    [HideInInspector]
    public LifeBar drink = new LifeBar();

    public static PlayerLifeFunctionsSystem Singleton;
    /// <summary>
    /// The rates below are computed once from test_scale when the class is initialised, so changing
    /// test_scale later does not change them.
    /// </summary>
    public static float test_scale = 1.0f;
    /// <summary>
    /// Per second at time scale 1 before the difficulty divide: at difficulty 1, food falls from
    /// 100 to 0 in 1000 seconds and drink in about 1500.
    /// </summary>
    public static float food_per_second = test_scale * 0.1f;
    public static float water_per_second = test_scale * 0.06666667f;
    public static float damage_when_thirsty = test_scale * 3;
    public static float damage_when_hungry = test_scale * 0.75f;



    /// <summary>
    /// These latch so each hunger or thirst notification shows once, resetting when the bar is
    /// above zero again.
    /// </summary>
    public bool wasThirsty = false;
    public bool wasHungry = false;


    /// <summary>
    /// Set to Shark only when a shark hit empties health; Update uses it to pick the death message.
    /// </summary>
    DeathReason deathReason = DeathReason.Bad;
    string lastDeadReason = "";

    public void setHealth(float f) {
        health.set (f);
    }

    public override void Init () {
        Singleton = this;
    }


    public void onSharkDamage() {
        UIGamePlayMain.Singleton.OnTakeDamage();
        // Damage grows with difficulty: if the interpreted value is 1.5, one hit takes 30 health.
        health.add(-20.0f * Main.GetDifficulityInterpreted());
        if (health.isZero()) {
            this.deathReason = DeathReason.Shark;
        }
        SoundSystem.Singleton.OnHurtFromShark();
    }

    public float getFracFood() {
        return food.getFrac();
    }
    public float getFracDrink() {
        return drink.getFrac();
    }
    public float getFracHealth() {
        return health.getFrac();
    }



    public void addDrink(float units) {
        // The divide also applies to losses, since Update passes its drain through these methods:
        // at difficulty 2, drinking 40 restores 20 and drain runs at half speed.
        drink.add(units / Main.GetDifficulityInterpreted());
    }
    public void addFood(float units) {
        food.add(units / Main.GetDifficulityInterpreted());
    }
    public void addHealth(float units) {
        health.add(units / Main.GetDifficulityInterpreted());
    }
    public void onItemEaten(ItemType t) {
        // Cooked food restores more than raw; items not listed here have no effect.
        if (t == ItemType.CodFish || t == ItemType.TenchFish) {
            addHealth(5);
            addFood(15);
        } else if ((t == ItemType.CookedCodFish) || (t == ItemType.CookedTenchFish)) {
            addHealth(30);
            addFood(40);
        } else if (t == ItemType.Potato) {
            addHealth(5);
            addFood(15);
        }  else if (t == ItemType.CookedPotato) {
            addHealth(15);
            addFood(25);
        } else if (t == ItemType.DrinkableWaterMug) {
            addHealth(5);
            addDrink(40);
        }
    }

    public void setDrinkIfLower(float f) {
        drink.setIfLower(f);
    }

    public void setFoodIfLower(float f) {
        food.setIfLower(f);
    }

    public string GetFormatedDeathReason() {
        return lastDeadReason;
    }
    public void Update() {
        addFood(-Time.deltaTime * Main.FixedTimeScale * food_per_second);
        addDrink(-Time.deltaTime * Main.FixedTimeScale * water_per_second);
        if (food.isZero())
        {
            // Hunger and thirst damage stack when both bars are empty: 0.75 + 3 health per second
            // at time scale 1, before the difficulty divide.
            addHealth(-damage_when_hungry * Time.deltaTime * Main.FixedTimeScale);
            if (!wasHungry) {
                UIGamePlayMain.Singleton.API_ShowNotification("You are very hungry. You should get some food!");
                wasHungry = true;
            }
        } else {
            wasHungry = false;
        }


        if (drink.isZero()) {
            
            addHealth(-damage_when_thirsty * Time.deltaTime * Main.FixedTimeScale);
             
            if (!wasThirsty)
            {
                UIGamePlayMain.Singleton.API_ShowNotification("You are very thirsty. You should get some drink!");
                wasThirsty = true;
            }
        }
        else
        {
            wasThirsty = false;
        }
			    
        // This branch runs on every frame while health stays zero, so the message and OnPreKilled
        // repeat until something restores health.
        if (health.isZero()) {

            // A shark kill takes precedence; otherwise an empty food bar wins over an empty drink
            // bar.
            if (deathReason == DeathReason.Shark) {
                lastDeadReason = "You’ve been killed by a shark!";
                ScoreSystem.ReportFinishedAchievment(GameAchievment.GetKilledByShark);
            }
            else if (food.isZero()) {
                lastDeadReason = "You’ve died out of hunger!";
            } else if (drink.isZero()) {
                lastDeadReason = "You’ve died out of thirst!";
            } else if (health.isZero()) {
                lastDeadReason = "You’ve died due to diseases!";
            } else {
                lastDeadReason = "You are dead!";
            }

            UIGamePlayMain.Singleton.OnPreKilled();
        } else {
            // A new life, as after a revive, starts with no death reason.
            deathReason = DeathReason.Bad;
        }
    }
    
    /// <summary>
    /// A new map starts all three bars full instead of at the default 75.
    /// </summary>
    public void onMapCreated()
    {
        health.set(100);
        food.set(100);
        drink.set(100);
    }

    /// <summary>
    /// Shows the message chosen in Update, so Update must have run with zero health first.
    /// </summary>
    public void Die() {
        UIGamePlayMain.Singleton.API_ShowNotification(lastDeadReason + " You've lost all your items!");

        PlayerSystem.Singleton.hideAllStuff();
        PlayerSystem.Singleton.setActiveItem (ItemType.None, false);

        MapSystem.Singleton.restorePlayerAfterDeath ();
        deathReason = DeathReason.Bad;
    }
}
