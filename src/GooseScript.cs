using UnityEngine;

public class GooseScript : MonoBehaviour {
	private Transform myTransform;
	public float speed = 5.0f;
	
	private float currX;
	private Vector3 startPosition;
	
	public float endX = 90.0f;

	// Use this for initialization
	void Start () {
		myTransform = transform;
		startPosition = myTransform.position;
		currX = startPosition.x;
	}
	
	// Update is called once per frame
	void Update () {
		// The goose advances along its local x and goes back to its start once past endX.
		myTransform.Translate(new Vector3(speed * Time.deltaTime, 0, 0));
		currX = myTransform.position.x;
		
		if (currX > endX) {
			currX = startPosition.x;
			myTransform.position = startPosition;
		}
	}
	
	private void OnCollisionEnter(Collision collision) {
		if (collision.collider.CompareTag("Projectile")) {
			collision.collider.SendMessageUpwards("HitDuck");
		}
	}
}
