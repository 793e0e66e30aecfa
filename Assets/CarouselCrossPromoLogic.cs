using UnityEngine;

/// <summary>
/// The cross-promotion banner of the lobby carousel: shows the promotion's tall image and opens
/// the promotion when clicked.
/// </summary>
public class CarouselCrossPromoLogic : MonoBehaviour
{
	public CrossPromotion CrossPromotion { get; set; }

	void Start()
	{
		tk2dUIItem button = GetComponent<tk2dUIItem>();
		if (button != null)
		{
			button.OnClick += Button_OnClick;
		}
	}

	/// <summary>
	/// Shows the collection's "Image" sprite on the banner's sprite.
	/// </summary>
	public void SetSprite(tk2dSpriteCollectionData spriteData)
	{
		tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
		if (sprite != null)
		{
			sprite.SetSprite(spriteData, "Image");
		}
	}

	private void Button_OnClick()
	{
		if (CrossPromotion != null)
		{
			CrossPromotionManager.TriggerCrossPromo(CrossPromotion, CrossPromotion.Placement.CarouselTall);
		}
	}
}
