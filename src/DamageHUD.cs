/*
 * Shows a damage number with per-digit sprites: the value is floored and turned into decimal
 * characters, and each character's numeric value indexes number[] to pick the sprite for a slot in
 * digit[]. Slots without a digit are set to null so an earlier number does not linger when the
 * object is reused. OnDespawned hides the crit marker for the next use. digit[] needs at least
 * five slots; the sixth and seventh are written only when present.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DamageHUD : MonoBehaviour {

	public UI2DSprite[] digit;
	public Sprite[] number;
	public GameObject crit;

	/// <summary>
	/// Pop only ever turns crit on, so this is the only place here that turns it off again.
	/// </summary>
	void OnDespawned() {
		if (crit) {
			crit.SetActive(false);
		}
	}

	public void Pop(float damage, bool critical) {
        // Zero or negative damage shows a single 0 in slot 2; catching negatives here also keeps a
        // minus sign out of the character conversion below.
        if (damage <= 0f) {
            digit[0].sprite2D = null;
            digit[1].sprite2D = null;
            digit[2].sprite2D = number[0];
            digit[3].sprite2D = null;
            digit[4].sprite2D = null;
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = null;
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }

            return;
        }

		// The crit marker appears only for positive damage, because the zero case returns before
		// this point.
		if (critical && crit){
			crit.SetActive(true);
		}

		// Example: 1234.9 floors to 1234, giving four characters that fill slots 0 to 3 with 1, 2,
		// 3 and 4 and clear slots 4 to 6.
		char[] string_value = Mathf.FloorToInt(damage).ToString().ToCharArray();
		
		// Numbers with four or more digits start at slot 0, while one to three digits start at
		// slot 1.
		switch (string_value.Length) { 
        case 7:
            digit[0].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[1])];
            digit[2].sprite2D = number[(int)Char.GetNumericValue(string_value[2])];
            digit[3].sprite2D = number[(int)Char.GetNumericValue(string_value[3])];
            digit[4].sprite2D = number[(int)Char.GetNumericValue(string_value[4])];
            // With only five slots, the digits past the fifth are not shown, so 1234567 displays
            // as 12345.
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = number[(int)Char.GetNumericValue(string_value[5])];
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = number[(int)Char.GetNumericValue(string_value[6])];
            }
        break;
        case 6:
            digit[0].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[1])];
            digit[2].sprite2D = number[(int)Char.GetNumericValue(string_value[2])];
            digit[3].sprite2D = number[(int)Char.GetNumericValue(string_value[3])];
            digit[4].sprite2D = number[(int)Char.GetNumericValue(string_value[4])];
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = number[(int)Char.GetNumericValue(string_value[5])];
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }
            break;
		case 5:
            digit[0].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[1])];
            digit[2].sprite2D = number[(int)Char.GetNumericValue(string_value[2])];
            digit[3].sprite2D = number[(int)Char.GetNumericValue(string_value[3])];
            digit[4].sprite2D = number[(int)Char.GetNumericValue(string_value[4])];
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = null;
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }
            break;
		case 4:
            digit[0].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[1])];
            digit[2].sprite2D = number[(int)Char.GetNumericValue(string_value[2])];
            digit[3].sprite2D = number[(int)Char.GetNumericValue(string_value[3])];
            digit[4].sprite2D = null;
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = null;
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }
            break;
		// Example: 250 fills slots 1 to 3 with 2, 5 and 0 and clears slot 0 and slots 4 to 6.
		case 3:
            digit[0].sprite2D = null;
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[2].sprite2D = number[(int)Char.GetNumericValue(string_value[1])];
            digit[3].sprite2D = number[(int)Char.GetNumericValue(string_value[2])];
            digit[4].sprite2D = null;
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = null;
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }
            break;
		// Example: 87.9 floors to 87 and fills slots 1 and 2 with 8 and 7.
		case 2:
            digit[0].sprite2D = null;
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[2].sprite2D = number[(int)Char.GetNumericValue(string_value[1])];
            digit[3].sprite2D = null;
            digit[4].sprite2D = null;
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = null;
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }
            break;
		case 1:
            digit[0].sprite2D = null;
            digit[1].sprite2D = number[(int)Char.GetNumericValue(string_value[0])];
            digit[2].sprite2D = null;
            digit[3].sprite2D = null;
            digit[4].sprite2D = null;
            if (digit.Length >= 6)
            {
                digit[5].sprite2D = null;
            }
            if (digit.Length >= 7)
            {
                digit[6].sprite2D = null;
            }
            break;

		// Eight or more digits match no case, leaving every slot as it was.
		default: 
		break;
		} 
	}
}
