/*
 * Each frame, checks every ball not flagged as out against the x and z extent of this object's
 * mesh bounds. A ball whose bounds reach past that extent is moved back to its initial position
 * and has its motion cleared. When a server controller exists and it is this client's turn, the
 * game manager is also flagged for a forced turn change and given an error text.
 */
using UnityEngine;

public class KeepBallOnTable : MonoBehaviour {
	
	private Bounds Table;

	void Start () {
		// Read once at Start in world space, so if the table moves later the check keeps using the
		// old box.
		Table = gameObject.GetComponent<MeshRenderer>().bounds;
	}

	void Update () {
        if (!InGameScreen.cueController) return;
        foreach (BallController ball in InGameScreen.cueController.ballControllers)
        {
            if (ball.ballIsOut) continue;
            Bounds ballBounds = ball.gameObject.GetComponent<Renderer>().bounds;
            Vector3 ballMin = ballBounds.min;
            // Both corners take min.y, and only x and z are compared below, so height never
            // counts. A ball above the table's footprint passes.
            Vector3 ballMax = new Vector3(ballBounds.max.x, ballBounds.min.y, ballBounds.max.z);

            bool minInsideTable = (ballMin.x >= Table.min.x) && (ballMin.z >= Table.min.z);
            bool maxInsideTable = (ballMax.x <= Table.max.x) && (ballMax.z <= Table.max.z);

            if (!minInsideTable || !maxInsideTable)
            {
                Debug.Log("Ball " + ball.id + " is not on the table!");
                ball.gameObject.transform.position = ball.initialPosition;
                ball.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                ball.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

                // This returns from Update itself, not just from this ball. With no server
                // controller, the remaining balls go unchecked until the next frame.
                if(!ServerController.serverController) return;

                if (ServerController.serverController.isMyQueue)
                {
                    InGameScreen.cueController.gameManager.needToChangeQueue = true;
                    InGameScreen.cueController.gameManager.needToForceChangeQueue = true;
                    InGameScreen.cueController.gameManager.setMoveInTable = true;
                    InGameScreen.cueController.gameManager.gameInfoErrorText = "caused a ball to fly off the table";
                    InGameScreen.cueController.gameManager.mainBallIsOut = true;
                }
            }
        }
    }

}
