using UnityEngine;

public class KeepBallOnTable : MonoBehaviour {
	
	private Bounds Table;

	void Start () {
		Table = gameObject.GetComponent<MeshRenderer>().bounds;
	}

	void Update () {
        if (!InGameScreen.cueController) return;
        foreach (BallController ball in InGameScreen.cueController.ballControllers)
        {
            if (ball.ballIsOut) continue;
            Bounds bou = ball.gameObject.GetComponent<Renderer>().bounds;
            Vector3 min1 = bou.min;
            Vector3 max1 = new Vector3(bou.max.x, bou.min.y, bou.max.z);

            bool x_min_inside_table = (min1.x >= Table.min.x) && (min1.z >= Table.min.z);
            bool x_max_inside_table = (max1.x <= Table.max.x) && (max1.z <= Table.max.z);

            if (!x_min_inside_table || !x_max_inside_table)
            {
                Debug.Log("Ball " + ball.id + " is not on the table!");
                ball.gameObject.transform.position = ball.initialPosition;
                ball.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                ball.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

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
