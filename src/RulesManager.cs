/*
 * Pages through five rule text objects, showing one at a time. The forward and back buttons are
 * disabled at the ends, which keeps page within 0 to 4.
 */
using UnityEngine;
using UnityEngine.UI;

public class RulesManager : MonoBehaviour
{
	public GameObject[] rulesTexts = new GameObject[5];

	public Button back_button;
	public Button fwd_button;

	private int page;

	// Start is called before the first frame update
	void Start()
	{
		page = 0;
		rulesTexts[0].SetActive(true);
		rulesTexts[1].SetActive(false);
		rulesTexts[2].SetActive(false);
		rulesTexts[3].SetActive(false);
		rulesTexts[4].SetActive(false);

		back_button.interactable = false;
	}
	
	public void FwdAPage () {
		rulesTexts[page].SetActive(false);
		page++;
		rulesTexts[page].SetActive(true);

		// Enabling back on leaving page 0 and disabling forward on reaching page 4 keeps the index
		// in range.
		if(page == 1) back_button.interactable = true;
		if(page == 4) fwd_button.interactable = false;
	}

	public void BackAPage () {
		rulesTexts[page].SetActive(false);
		page--;
		rulesTexts[page].SetActive(true);

		if(page == 3) fwd_button.interactable = true;
		if(page == 0) back_button.interactable = false;
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
