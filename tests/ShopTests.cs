/*
 * Drives the level through buying at a shop, equipping accessories and unlocking achievements,
 * then checks what the player can see and hear: prices, colours, sounds, carried items, menus,
 * time scale and queued notifications. The helpers open the gun stand by finishing its mission,
 * and gather shop sounds from the event bus into a list that later events keep filling. The tests
 * that call Restart check what survives a new start, such as an opened shop, unlocked accessories
 * and achievement progress, even though fresh objects replace the old ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnibusEvent;
using Xunit;

public class ShopTests : Game
{
    /// <summary>The level's gun stand, opened by its mission's reward (10 coins), with the bird in front of it.</summary>
    static PurchasableItem OpenGunShop()
    {
        Manager.MissionSystem.StartMission("Get out of the nest");
        Manager.MissionSystem.SucceedCurrentMission();
        Move(Player, -4, -4.6f);
        return Node("GunShop").GetComponent<PurchasableItem>();
    }

    static List<string> ShopSounds()
    {
        var sounds = new List<string>();
        // The list is returned at once and fills as later PlaySound events arrive. Only sounds
        // from the shop pack are kept, so no other sound the level plays can break the
        // exact-sequence asserts.
        Unibus.Subscribe<SoundData>("PlaySound", d => { if (d.SoundPack == Assets.Shop) sounds.Add(d.ClipName); });
        return sounds;
    }

    [Fact]
    public void TheBirdBuysAPooledItemOnlyWithEnoughMoney()
    {
        Start();
        PurchasableItem shop = OpenGunShop();
        var text = (TextMesh)shop.Get("m_text");
        var sprite = (SpriteRenderer)shop.Get("m_moneySprite");
        List<string> sounds = ShopSounds();
        Assert.Equal("10", text.text);
        Run(0.2f);

        // The mission reward leaves 10 coins against a price of 10. Spending one leaves 9, so the
        // first press must fail without charging anything or handing over an item.
        Player.AffectMoney(-1);
        Press("Interact");
        Assert.Equal(new[] { "Failed" }, sounds);
        Assert.Equal(Color.red, text.color);
        Assert.Equal(Color.red, sprite.color);
        Assert.Equal(9, Player.CurrentMoney);
        Assert.Null(Player.CarriedObject);
        Run(1.1f);
        Assert.Equal(Color.white, text.color);

        // Back at 10 coins, the purchase succeeds and costs all of them: 10 - 10 = 0. The gun
        // comes from a pool rather than being the prefab itself.
        Player.AffectMoney(1);
        Press("Interact");
        Assert.Equal(new[] { "Failed", "Succeed" }, sounds);
        Assert.Equal(Color.green, sprite.color);
        Assert.Equal(0, Player.CurrentMoney);
        var gun = Assert.IsType<Gun>(Player.CarriedObject);
        Assert.NotSame(Assets.Gun.GetComponent<Gun>(), gun);
        Assert.NotNull(gun.m_pooler);
        Assert.Same(Player.AttachPoint, gun.transform.parent);
        Assert.True(gun.gameObject.activeInHierarchy);
        Run(1.1f);
        Assert.Equal(Color.white, sprite.color);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AShopItemIsPresentOnlyOnceAMissionSavesIt()
    {
        Start();
        // The stand starts inactive and only the mission's success turns it on. After Restart it
        // is active straight away, so the mission state outlives a new start.
        Assert.False(Node("GunShop").activeSelf);
        Assert.True(OpenGunShop().gameObject.activeSelf);

        Restart();
        Assert.True(Node("GunShop").activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PricesMatchCategoryAndCapitalisedSubCategoryElseMinusOne()
    {
        var prices = ScriptableObject.CreateInstance<PriceList>().Set("m_priceData", new[]
        {
            new PriceList.PriceData { Category = Category.FOOD, SubCategory = "Apple", Price = 3 },
            new PriceList.PriceData { Category = Category.ENVIRONMENT, SubCategory = "Gun", Price = 10 },
        });
        // The lookup capitalises the sub-category before matching, so "apple" finds the "Apple"
        // entry. Category and sub-category must both match, so Apple under ENVIRONMENT and the
        // unlisted Pear both give -1.
        Assert.Equal(3, prices.GetPrice(Scenes.Info(Category.FOOD, "apple")));
        Assert.Equal(10, prices.GetPrice(Scenes.Info(Category.ENVIRONMENT, "Gun")));
        Assert.Equal(-1, prices.GetPrice(Scenes.Info(Category.ENVIRONMENT, "Apple")));
        Assert.Equal(-1, prices.GetPrice(Scenes.Info(Category.FOOD, "Pear")));
    }

    [Fact]
    public void AnUnlockedAccessoryStaysUnlockedOnANewStartAndIsEquippedFromTheMenu()
    {
        Start();
        var menu = Object.FindObjectOfType<AccessoryMenu>();
        var buttons = (Button[])menu.Get("m_buttons");
        menu.OpenMenu();
        // Button 1 belongs to the hat, as the icon check further down confirms, and it stays
        // non-interactable while the hat is locked.
        Assert.False(buttons[1].interactable);
        menu.CloseMenu();

        Object.FindObjectOfType<OptionMenu>().UnlockAllAccessories();
        Assert.True(Assets.HatAccessory.IsUnlocked);

        Accessory before = Assets.HatAccessory;
        Restart();
        Accessory hat = Assets.HatAccessory;
        Assert.NotSame(before, hat);
        Assert.True(hat.IsUnlocked);
        menu = Object.FindObjectOfType<AccessoryMenu>();
        buttons = (Button[])menu.Get("m_buttons");
        menu.OpenMenu();
        Assert.True(menu.IsOpen);
        // Opening the menu pauses the game with a time scale of 0 and sets the bird's Menu
        // animator flag. Closing the menu undoes both.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Player.View.Animator.GetBool("Menu"));
        Assert.True(buttons[1].interactable);
        Assert.Same(hat.Icon, ((Image[])menu.Get("m_icons"))[1].sprite);

        menu.OnClicked(buttons[1]);
        // Clicking the same button twice still leaves a single Hat clone in the slot, so a
        // repeated click does not stack copies.
        menu.OnClicked(buttons[1]);
        Transform slot = Player.AccessorySlot.transform;
        Assert.Equal(new[] { "Hat(Clone)" }, Enumerable.Range(0, slot.childCount).Select(i => slot.GetChild(i).name));

        menu.RemoveAll();
        menu.CloseMenu();
        Application.RunFrame();
        Assert.Equal(0, slot.childCount);
        Assert.False(menu.IsOpen);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Player.View.Animator.GetBool("Menu"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AnAchievementCountsAcrossANewStartUnlocksOnceAndItsNotificationsQueue()
    {
        var logs = new List<string>();
        Application.LogCallback log = (c, s, t) => logs.Add(c);
        // Every log line is captured so the analytics message can be found. The handler is
        // detached before the asserts so that later logging leaves the list alone.
        Application.logMessageReceived += log;
        Start();
        Interactible[] apples = Object.FindObjectsOfType<Interactible>().Where(i => i.Info.SubCategory == "Apple").ToArray();
        Player.Interact(apples[0]);
        Player.Interact(apples[1]);

        Restart();
        var unlocked = new List<Achievement>();
        // The subscription is made only after Restart, so it sees just the unlocks caused by the
        // two apples eaten in the new run, and exactly one is expected.
        Unibus.Subscribe<Achievement>("AchievementUnlocked", unlocked.Add);
        var ui = Object.FindObjectOfType<AchievementNotificationUI>();
        var text = (Text)ui.Get("m_notifText");
        var rect = (RectTransform)ui.Get("m_notificationRect");
        Assert.False(rect.gameObject.activeSelf);
        apples = Object.FindObjectsOfType<Interactible>().Where(i => i.Info.SubCategory == "Apple").ToArray();
        Player.Interact(apples[0]);
        Player.Interact(apples[1]);
        Assert.Equal(new[] { "FoodEatenApple" }, unlocked.Select(a => a.EventTag));
        Assert.True(unlocked[0].IsUnlocked);
        Application.logMessageReceived -= log;
        Assert.Contains("Analytics: AchievementUnlocked FoodEatenApple", logs);
        Assert.True(rect.gameObject.activeSelf);
        Assert.Equal("Apple lover", text.text);

        Object.FindObjectOfType<OptionMenu>().UnlockAllAccessories();
        Unibus.Dispatch("HumanPood");
        // Unlocking the accessories and dispatching HumanPood add two more unlocks, three in all,
        // and these queue behind the notification already on screen.
        Assert.Equal(3, unlocked.Count);
        Run(2f);
        // Each notification holds for about 5.5 s. After 2 s "Apple lover" is still shown with the
        // panel at x = 200; by 5.5 s the hat's notification is up, by 11 s "Bombs away", and by
        // 16.5 s the queue is empty and the panel hidden.
        Assert.Equal("Apple lover", text.text);
        Assert.Equal(200f, rect.localPosition.x, 1);
        Run(3.5f);
        Assert.Equal("New look: Hat", text.text);
        Assert.Same(Assets.HatAccessory.Icon, ((Image)ui.Get("m_notifImage")).sprite);
        Run(5.5f);
        Assert.Equal("Bombs away", text.text);
        Run(5.5f);
        Assert.False(rect.gameObject.activeSelf);
        Assert.Empty(Errors);
    }
}
