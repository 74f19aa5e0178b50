/*
 * Fills one gold-shop offer from the values SetupSlot is given. Texts go into the TextCtrl fields,
 * image keys switch sprites on children found by path, and hex strings colour the bonus and
 * promotion texts. Flags set the button's leading animation and the Animator's Emphasize bool.
 * Every field and child is checked before use, so a prefab that lacks a part just skips it.
 */
using UnityEngine;

/// <summary>
/// One offer in the gold shop: its buy button and the texts and looks the shop gives it.
/// </summary>
public class GoldStoreSlot : MonoBehaviour
{
	public Button2D Button;
	public TextCtrl GoldText;
	public TextCtrl PriceText;
	public TextCtrl OldPriceText;
	public TextCtrl BonusText;
	public TextCtrl PromotionText;
	public TextCtrl DiscountText;

	public string ProductId { get; private set; }

	public void SetupSlot(string productId, int goldAmount, string mainImgKey, string bonusGrpKey, string bonusColorKey, string bonusTextColorHex, string bonusTextString, string promotionGrpKey, string promotionColorKey, string promotionTextColorHex, string promotionTextString, string buttonColorKey, string price, string oldPrice, string discountTagString, bool doLeadingButton, bool doEmphasize)
	{
		ProductId = productId;
		// N0 groups thousands by the current culture, e.g. 12500 shows as 12,500 in English.
		SetText(GoldText, goldAmount.ToString("N0"));
		SetText(PriceText, price);
		SetText(OldPriceText, oldPrice);
		SetText(BonusText, bonusTextString);
		SetText(PromotionText, promotionTextString);
		SetText(DiscountText, discountTagString);
		Look("Anim/Main", mainImgKey);
		Look("Anim/Bonus", bonusGrpKey);
		Look("Anim/Bonus/Colour", bonusColorKey);
		Look("Anim/Promotion", promotionGrpKey);
		Look("Anim/Promotion/Colour", promotionColorKey);
		Look("Anim/ButtonColour", buttonColorKey);
		SetColour(BonusText, bonusTextColorHex);
		SetColour(PromotionText, promotionTextColorHex);
		if (Button != null)
		{
			Button.DoLeadingAnimation = doLeadingButton;
		}
		// GetComponentInChildren also searches this object itself, so the first Animator found
		// here or below gets the Emphasize bool.
		Animator animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetBool("Emphasize", doEmphasize);
		}
	}

	private static void SetText(TextCtrl text, string value)
	{
		if (text != null)
		{
			text.Text = value;
		}
	}

	// An empty key hides that part; any other picks its sprite.
	private void Look(string path, string key)
	{
		Transform part = transform.FindChild(path);
		if (part == null)
		{
			return;
		}
		part.gameObject.SetActive(!string.IsNullOrEmpty(key));
		SwitchSprite sprite = part.GetComponent<SwitchSprite>();
		if (sprite != null && !string.IsNullOrEmpty(key))
		{
			sprite.ChangeSprite(key);
		}
	}

	// "RRGGBB" hex.
	private static void SetColour(TextCtrl text, string hex)
	{
		if (text == null || string.IsNullOrEmpty(hex) || hex.Length < 6)
		{
			return;
		}
		hex = hex.TrimStart('#');
		int rgb;
		// Only the first six hex digits are parsed, so anything after them is ignored; a non-hex
		// string returns early and leaves the text's colour as it was.
		if (!int.TryParse(hex.Substring(0, 6), System.Globalization.NumberStyles.HexNumber, null, out rgb))
		{
			return;
		}
		// Splits the packed value into its bytes, e.g. FF8000 gives red 255/255 = 1, green 128/255
		// ≈ 0.5 and blue 0.
		text.SetColor(new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f));
	}
}
