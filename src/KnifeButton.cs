/*
 * Drives one tile in the knife skins panel: it shows the tile as owned or locked and handles a
 * tap. SetActive and SetLocked toggle the named children DiamondImage, PriceText, MissionText and
 * MissionProgress. They switch between the owned look, a diamond price, and a mission description
 * with progress read from GameManager. Select equips an owned knife or buys one for diamonds
 * through GameManager. It then refreshes the scene's knife model and reopens the skins panel
 * through MainMenuControl if the panel is still active.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnifeButton : MonoBehaviour
{
    /// <summary>
    /// Knife id as a string. It is compared with GameManager's owned ids and used by SetLocked to
    /// pick which progress to show.
    /// </summary>
    public string id;
    public Sprite inactiveBg;
    public Sprite activeBg;
    public Image bg;
    public Sprite actionTextSelectSprite;
    public Sprite actionTextActiveSprite;
    public Sprite actionTextUnlockSprite;
    public Image actionText;
    public GameObject buyImage;
    public GameObject skinImage;
    /// <summary>
    /// A value above -1 makes the knife buyable for that many diamonds; -1 or lower marks it as
    /// unlocked by a mission instead.
    /// </summary>
    public int price;
    public string desc;

    /// <summary>
    /// isActive picks the equipped look (active background and text) over the owned-but-unselected
    /// one. Both looks hide the price and mission children.
    /// </summary>
    public void SetActive(bool isActive)
    {
        buyImage.SetActive(false);
        skinImage.SetActive(true);

        bg.sprite = isActive ? this.activeBg : this.inactiveBg;
        bg.SetNativeSize();

        actionText.gameObject.SetActive(true);
        actionText.sprite = isActive ? this.actionTextActiveSprite : this.actionTextSelectSprite;
        this.transform.Find("DiamondImage").gameObject.SetActive(false);
        this.transform.Find("PriceText").gameObject.SetActive(false);
        this.transform.Find("MissionText").gameObject.SetActive(false);
        this.transform.Find("MissionProgress").gameObject.SetActive(false);
    }

    public void SetLocked()
    {
        buyImage.SetActive(false);
        skinImage.SetActive(false);
        bg.sprite = this.inactiveBg;
        bg.SetNativeSize();

        if (price > -1)
        {
            this.transform.Find("DiamondImage").gameObject.SetActive(true);
            this.transform.Find("PriceText").gameObject.SetActive(true);
            this.transform.Find("PriceText").GetComponent<Text>().text = this.price.ToString();
            this.transform.Find("MissionText").gameObject.SetActive(false);
            this.transform.Find("MissionProgress").gameObject.SetActive(false);
            this.actionText.gameObject.SetActive(true);
        }
        else
        {
            this.transform.Find("DiamondImage").gameObject.SetActive(false);
            this.transform.Find("PriceText").gameObject.SetActive(false);
            this.transform.Find("MissionText").gameObject.SetActive(true);
            this.transform.Find("MissionText").GetComponent<Text>().text = this.desc;
            this.transform.Find("MissionProgress").gameObject.SetActive(true);
            // Cleared first so ids without a case below leave the progress text empty.
            this.transform.Find("MissionProgress").GetComponent<Text>().text = string.Empty;

            this.actionText.gameObject.SetActive(false);
            if (this.id == "4")
            {
                // Float division keeps fractions: a totalScore of 250 gives 250 / 500 * 100 = 50,
                // shown as "50%". Values pass 100% once the score exceeds the target.
                this.transform.Find("MissionProgress").GetComponent<Text>().text = (System.Math.Round(((GameManager.instance.totalScore / 500f) * 100f), 2)).ToString() + "%";
            }
            else if (this.id == "8")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = (System.Math.Round(((GameManager.instance.totalScore / 5000f) * 100f), 2)).ToString() + "%";
            }
            else if (this.id == "16")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = (System.Math.Round(((GameManager.instance.totalScore / 15000f) * 100f), 2)).ToString() + "%";
            }
            else if (this.id == "12")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = (System.Math.Round(((GameManager.instance.sizeUpCount / 300f) * 100f), 2)).ToString() + "%";
            }
            else if (this.id == "18")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = (System.Math.Round(((GameManager.instance.sizeUpCount / 600f) * 100f), 2)).ToString() + "%";
            }
            else if (this.id == "2")
            {
                // Score-based missions show the best result so far rather than a percentage.
                this.transform.Find("MissionProgress").GetComponent<Text>().text = "BEST " + GameManager.instance.maxScore.ToString();
            }
            else if (this.id == "10")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = "BEST " + GameManager.instance.maxScore.ToString();
            }
            else if (this.id == "6")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = "BEST " + GameManager.instance.bestPerfectsInARow.ToString();
            }
            else if (this.id == "14")
            {
                this.transform.Find("MissionProgress").GetComponent<Text>().text = "BEST " + GameManager.instance.bestPerfectsInARow.ToString();
            }
        }
    }

    public void Select()
    {
        // Owning the knife takes precedence over price, so tapping an owned tile only equips it.
        if (GameManager.instance.PlayerOwnsKnife(this.id))
        {
            GameManager.instance.SetActiveKnife(this.id);
            GameObject.Find("MainMenuControl").GetComponent<MainMenuControl>().CloseKnifeSkinsPanel();
        }
        else if (this.price > -1)
        {
            // The check uses >=, so a balance equal to the price is enough: 200 diamonds buy a
            // knife priced at 200 and leave 0.
            if (GameManager.instance.diamonds >= this.price)
            {
                GameManager.instance.AddKnife(this.id);
                // Deducts the price and persists it, e.g. 250 diamonds less a price of 200 leaves
                // 50. PlayerPrefs.Save below then flushes the purchase as a whole.
                GameManager.instance.SetDiamonds(GameManager.instance.diamonds = GameManager.instance.diamonds - this.price);
                GameManager.instance.SetActiveKnife(this.id);
                PlayerPrefs.Save();
                GameObject.Find("MainMenuControl").GetComponent<MainMenuControl>().RefreshUI();
                GameObject.Find("MainMenuControl").GetComponent<MainMenuControl>().CloseKnifeSkinsPanel();
            }
            else
            {
                // Without enough diamonds, the ad-for-diamonds button flashes instead of buying.
                GameObject.Find("MainMenuControl").GetComponent<MainMenuControl>().knifeSkinsPanel.transform.Find("AdForDiamondsButton").GetComponent<FlashImage>().FlashOnce();
            }
        }

        // Runs on every path, including a tap on a mission knife not yet owned, so the displayed
        // model follows activeKnife.
        App.Knife.instance.SetActivePlayerKnife();

        // Checked after the equip branch, which may already have called CloseKnifeSkinsPanel.
        if (GameObject.Find("MainMenuControl").GetComponent<MainMenuControl>().knifeSkinsPanel.activeInHierarchy)
        {
            GameObject.Find("MainMenuControl").GetComponent<MainMenuControl>().OpenKnifeSkinsPanel();
        }
    }
}
