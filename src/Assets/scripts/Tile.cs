using UnityEngine;

public class Tile : MonoBehaviour {

	public int tile_value;
	public Animator animator;
	public bool isSelected = false;

	void Awake() {
		animator = GetComponent<Animator>();
	}

	public void Select() {
		isSelected = true;
		SFXManager.instance.PlaySFX(Clip.Select);
	}

	public void Deselect() {
		isSelected = false;
	}

	// Fall one tile a frame while fall loops are left, BoardManager sets the final position after
	void Update() {
		int fall_loops = animator.GetInteger("fall_loops");
		if (fall_loops > 0) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - GameParameters.TILE_SIZE * transform.localScale.y, 0);
			animator.SetInteger("fall_loops", fall_loops - 1);
		}
	}
}
