/*
 * Lets the player pick how many of one item to sell, kept between 1 and the maximum passed to
 * Sell, and shows the total price. Confirm hands the amount back to the InventoryGUI and hides
 * this panel.
 */
using UnityEngine;

public class InventorySeller : MonoBehaviour {

	public UILabel amountLabel;
	public UILabel moneyLabel;

	InventoryGUI inventory;
	int amount, maxAmount, sellPrice, totalPrice;

	public void Sell(InventoryGUI inv, int max, int price)
	{
		gameObject.SetActive(true);
		inventory = inv;
		maxAmount = max;
		sellPrice = price;
		amount = 1;
		Set();
	}
	void Set()
	{
		totalPrice = sellPrice * amount;
		amountLabel.text = amount.ToString();
		// "0,0" groups thousands and pads to two digits, e.g. 1500 shows "1,500" and 5 shows "05".
		moneyLabel.text = string.Format("{0:0,0}", totalPrice);
	}

	public void Min()
	{
		amount = 1;
		Set();
	}

	public void Dec1()
	{
		amount -= 1;
		if(amount < 1)amount = 1;
		Set();
	}

	public void Dec10()
	{
		amount -= 10;
		if(amount < 1)amount = 1;
		Set();
	}

	public void Add1()
	{
		amount += 1;
		// If maxAmount is below 1, this clamp can set amount under 1.
		if(amount > maxAmount)amount = maxAmount;
		Set();
	}

	public void Add10()
	{
		amount += 10;
		if(amount > maxAmount)amount = maxAmount;
		Set();
	}

	public void Max()
	{
		amount = maxAmount;
		Set();
	}

	public void Confirm()
	{
		inventory.InvSellerConfirm(amount);
		gameObject.SetActive(false);
	}

	public void Cancel()
	{
		gameObject.SetActive(false);
	}
}
