using UnityEngine;

public class CloudSaveConfirm : MonoBehaviour 
{
	public UISlider progress;
	public UILabel hint;
	public ConfirmBoxes[] boxes;

	int score = 0;
	int targetId;
	int targetBox;
	int random;
	bool playing;


	public void StartGame()
	{
		playing = true;
		score = 0;
		progress.value = 0;
		RandomizeColor();
	}

	void RandomizeColor()
	{
		// After Win no new colors are dealt, so further touches do not reshuffle the boxes.
		if (!playing)
		{
			return;
		}

		// Random.Range with ints excludes the max: ids are 1 to 6 and box indexes 0 to 5, so boxes
		// needs at least six entries.
		targetId = Random.Range(1, 7); // the target color
		targetBox = Random.Range(0, 6); // the target box asigned where the color is
		boxes[targetBox].SetId(targetId); // asign target color to the box

		switch (targetId)
		{
			case 1:
				hint.text = "WHITE";
				break;
			case 2:
				hint.text = "BLUE";
				break;			
			case 3:
				hint.text = "RED";
				break;
			case 4:
				hint.text = "YELLOW";
				break;
			case 5:
				hint.text = "GREEN";
				break;
			case 6:
				hint.text = "BLACK";
				break;
		}

		// randomize other boxes to a random color that is not the target color
		foreach (ConfirmBoxes box in boxes)
		{
			if (box != boxes[targetBox])
			{
				// Re-rolls until the color differs, so only the target box shows the hinted color.
				do 
				{
					random = Random.Range(1, 7);
				}while (random == targetId);
				box.SetId(random);
			}
		}
	}

	public void Touch(int id)
	{
		if (id == targetId)
		{
			Debug.Log("nice!");
			// Five correct touches (5 x 20) reach 100 and win; a wrong touch costs 20, never going
			// below 0.
			score = score + 20;
			progress.value = score / 100f;

			if (score >= 100)
			{
				Win();
			}
			else
			{
				RandomizeColor();
			}
		}
		else
		{
			Debug.Log("baka!");
			score = score - 20;
			if (score < 0)
			{
				score = 0;
			}
			progress.value = score / 100f;	
			RandomizeColor();
		}
	}

	void Win()
	{
		playing = false;
	}

}
