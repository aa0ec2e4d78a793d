/*
 * While the manager reports Playing, eases the camera toward the latest tile's position plus half
 * a unit and widens the view as the score rises. SnapToTarget jumps there at once.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	[SerializeField]
	private GameManagerV2 manager;
	
	private Vector3 target;
	private Camera cam;
	
	private void Start()
	{
		cam = GetComponent<Camera>();
	}

	void LateUpdate()
	{
		if (manager.CurrentGameState == GameState.Playing)
		{
		    target = manager.LatestTile.transform.position;
		    target.x += 0.5f;
		    target.y += 0.5f;
		    
		    var pos = Vector3.Lerp(transform.position, target, Time.deltaTime * 3);
		    pos.z = transform.position.z;
		    transform.position = pos;
		    
		    // A score of 50 gives size 3.6, and 100 gives 4.0.
		    cam.orthographicSize = 3.2f + 0.8f * (manager.Score / 100f);
		}
	}

	public void SnapToTarget()
	{
		target = IsometricTile.IsoToWorldCoordinate(manager.LatestTile.isometricTransform, transform.position.z);
		transform.position = target;
	}
}
