/*
 * Shop item that shows the price a PriceList gives for its prefab, and is shown or hidden on start
 * according to the save. When a Bird interacts, it checks the player's money. On success it
 * deducts the price, takes a new instance from the pool, hands it to the player, plays the success
 * sound and flashes green. Otherwise it plays the failure sound and flashes red. The GetReferences
 * button fills the component fields from children.
 */
using System.Collections;
using UnityEngine;
using UnibusEvent;

public class PurchasableItem : Interactible
{
	[Header("Purchasable Item")]
	#region Inspector values
	[SerializeField]
	private Interactible m_prefab;

	[SerializeField]
    private PriceList m_priceList;

	[Header("Components")]
	[SerializeField]
	private TextMesh m_text;

	[SerializeField]
	private SpriteRenderer m_moneySprite;

	[SerializeField]
	private UnityStandardAssets.Utility.AutoMoveAndRotate m_autoMoveAndRotate;

	[Header("Sound")]
	[SerializeField]
	private SoundPack m_purchaseSoundPack;

	private int m_price;

	[Header("Visuals")]
	[SerializeField]
	private float m_colorFeedbackTime = 1f;
    #endregion

    #region Private values
    private Color m_initialColor = Color.white;
    #endregion

    #region Properties
    public string ItemName => m_prefab.Info.SubCategory;
    #endregion

    public override void OnStart()
    {
        base.OnStart();

        // Read once on start, so later changes to the price list are not picked up by an item that
        // has already started.
        m_price = m_priceList.GetPrice(m_prefab.Info);
        m_text.text = m_price.ToString();

        // The sprite takes the text's starting color, so both return to the same color after a
        // flash.
        m_initialColor = m_text.color;
        m_moneySprite.color = m_initialColor;

        // The save decides whether this item is active.
        gameObject.SetActive(m_gameManager.SavingManager.Load(this));
    }

    public override void Interact(Interactible interactible, Transform pickUpPoint)
    {
        base.Interact(interactible, pickUpPoint);

        Bird bird = interactible as Bird;

        // Interactors other than a Bird get no purchase and no feedback.
        if (bird == null)
            return;

        // Exact funds are enough: with a price of 5 and 5 money, the purchase succeeds and leaves
        // 0.
        if (m_gameManager.Player.CurrentMoney >= m_price)
        {
            m_gameManager.Player.AffectMoney(-m_price);
            Interactible newItem = (Interactible)m_gameManager.PoolerManager.GetItemFromPool(m_prefab);
            m_gameManager.Player.Interact(newItem);

            Unibus.Dispatch<SoundData>("PlaySound", new SoundData(m_purchaseSoundPack, "Succeed"));

            StartCoroutine(ChangeColorTemporarly(Color.green, m_colorFeedbackTime));
        }
        else
        {
            Unibus.Dispatch<SoundData>("PlaySound", new SoundData(m_purchaseSoundPack, "Failed"));

			StartCoroutine(ChangeColorTemporarly(Color.red, m_colorFeedbackTime));
        }
    }

    private IEnumerator ChangeColorTemporarly(Color color, float time)
    {
        m_text.color = color;
        m_moneySprite.color = color;

        // Both colors are restored together after the feedback time.
        yield return new WaitForSeconds(time);

        m_text.color = m_initialColor;
        m_moneySprite.color = m_initialColor;
    }


    [NaughtyAttributes.Button]
    private void GetReferences()
    {
        m_text= GetComponentInChildren<TextMesh>();
        m_autoMoveAndRotate = GetComponentInChildren<UnityStandardAssets.Utility.AutoMoveAndRotate>();
        // Takes the first SpriteRenderer found on this object or its children.
        m_moneySprite = GetComponentInChildren<SpriteRenderer>();
	}
}
