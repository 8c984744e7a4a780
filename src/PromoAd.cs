/*
 * Holds one promoted game's image and download links, name and promo text, with a sprite cached
 * after download.
 */
using UnityEngine;

public class PromoAd
{
	public PromoAd(string linkImage, string linkDownload, string nameGame, string promoText)
	{
		this.linkImage = linkImage;
		this.linkDownload = linkDownload;
		this.nameGame = nameGame;
		this.promoText = promoText;
	}

	public string linkImage;

	public string linkDownload;

	public string nameGame;

	public string promoText;

	public Sprite sprite;
}
