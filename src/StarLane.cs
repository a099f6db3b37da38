/*
 * Draws a lane between two stars as one stretched, rotated object with a wormhole at each end.
 * Start reads both endpoints from game.starLaneStartB, then places, scales and turns the lane and
 * spawns both wormholes hidden. LateUpdate calls UpdateDisplay whenever the zoom changes and spins
 * the wormholes' inner parts unless the game is paused. UpdateTempStarLane lays the lane out again
 * between any two points and needs the wormholes that Start creates.
 */
using UnityEngine;

public class StarLane : MonoBehaviour
{
    public GameController game;
    public CameraController cameraController;
    public GameObject wormhole1;
    public GameObject wormhole2;
    public Transform wormhole1B;
    public Transform wormhole2B;
    public int star1;
    public int star2;
    public float[] length = new float[2];   
    public float width;
    
    /// <summary>
    /// Zoom threshold read once in Start. Below it the lane is shortened and the wormholes are
    /// shown.
    /// </summary>
    float maxZoom;

    public Vector3 entrance1Position;
    public Vector3 entrance2Position;
    public Vector3 centerPosition;

    // Use this for initialization
    public void Start()
    {
        cameraController = game.cameraController;

        maxZoom = cameraController.maxZoom;
        transform.SetParent(game.folderStars.transform);

        // The table is indexed [from, to], so each end reads its own entry. With equal stars, both
        // positions keep whatever values they already hold.
        if (star1 != star2)
        {
            entrance1Position = game.starLaneStartB[star1, star2];
            entrance2Position = game.starLaneStartB[star2, star1];
        }
        centerPosition = (entrance1Position + entrance2Position) / 2;
        centerPosition.z = -25;
        // length[0] leaves room for the visible wormholes, and length[1] runs slightly past both
        // entrances. For entrances at (0,0) and (100,0) these are 86 and 102, and the angle is 0.
        length[0] = Vector3.Distance(entrance1Position, entrance2Position) - 14;
        length[1] = Vector3.Distance(entrance1Position, entrance2Position) + 2;
        // Atan of the slope gives degrees within -90..90, so the angle alone does not say which
        // end is which.
        float angle = 180.0f / Mathf.PI * Mathf.Atan((entrance1Position.y - entrance2Position.y) / (entrance1Position.x - entrance2Position.x));

        transform.position = centerPosition;
        // The lane starts in its long, zoomed-out form, which matches the wormholes being hidden
        // below.
        transform.localScale = new Vector3(length[1], width, 1);
        transform.Rotate(new Vector3(0, 0, angle));


        wormhole1 = GameObject.Instantiate(game.prefabWormhole);
        wormhole2 = GameObject.Instantiate(game.prefabWormhole);
        wormhole1.transform.position = new Vector3(game.starLaneStartB[star1, star2].x, game.starLaneStartB[star1, star2].y, -40);
        wormhole2.transform.position = new Vector3(game.starLaneStartB[star2, star1].x, game.starLaneStartB[star2, star1].y, -40);
        wormhole1.transform.SetParent(game.folderStars.transform);
        wormhole2.transform.SetParent(game.folderStars.transform);

		wormhole1B = wormhole1.transform.FindChild("WormholeB");
		wormhole2B = wormhole2.transform.FindChild("WormholeB");

        // Since the angle carries no direction, the entrance left of centre gets +90 and the other
        // gets -90, so both wormholes face along the lane. In the (0,0)-(100,0) example, wormhole1
        // gets +90.
        if (entrance1Position.x < centerPosition.x)
        {
            wormhole1.transform.Rotate(new Vector3(0, 0, angle+90));
            wormhole2.transform.Rotate(new Vector3(0, 0, angle-90));
        }
        else
        {
            wormhole1.transform.Rotate(new Vector3(0, 0, angle - 90));
            wormhole2.transform.Rotate(new Vector3(0, 0, angle + 90));
        }
        wormhole1.SetActive(false);
        wormhole2.SetActive(false);
    }


    // Update is called once per frame
    void LateUpdate()
    {
        // Every Begin is matched by an End on both exit paths below.
        if (game.debugMode == 1) { CodeProfiler.Begin("Lane"); }

        if (cameraController.zoomChanged == true) { UpdateDisplay(); }

        if (game.paused == true)
        {
            if (game.debugMode == 1) { CodeProfiler.End("Lane"); }
            return;
        }

        // Rotate takes degrees, so each inner part turns about 6.28 degrees per second in the
        // negative direction around z.
        wormhole1B.transform.Rotate(new Vector3(0, 0, -Time.deltaTime * Mathf.PI * 2));
        wormhole2B.transform.Rotate(new Vector3(0, 0, -Time.deltaTime * Mathf.PI * 2));

        if (game.debugMode == 1) { CodeProfiler.End("Lane"); }
    }

    public void UpdateDisplay()
    {
        // Both branches act only on a frame where zoomChanged is set. On other frames the current
        // look is kept.
        if (cameraController.zoom < maxZoom && cameraController.zoomChanged == true)
        {
            transform.localScale = new Vector3(length[0], width, 1);
            wormhole1.SetActive(true);
            wormhole2.SetActive(true);
        }
        else if (cameraController.zoom >= maxZoom && cameraController.zoomChanged == true)
        {
            transform.localScale = new Vector3(length[1], width, 1);
            wormhole1.SetActive(false);
            wormhole2.SetActive(false);
        }

    }

    public void UpdateTempStarLane(Vector3 pos1, Vector3 pos2)
    {
        // Called when adding a starlane
        entrance1Position = pos1;
        entrance2Position = pos2;

        // A local centre is used here, so the centerPosition field keeps the value set in Start.
        Vector3 center = (entrance1Position + entrance2Position) / 2;
        center.z = -25;
        length[0] = Vector3.Distance(entrance1Position, entrance2Position) - 14;
        length[1] = Vector3.Distance(entrance1Position, entrance2Position) + 2;
        float angle = 180.0f / Mathf.PI * Mathf.Atan((entrance1Position.y - entrance2Position.y) / (entrance1Position.x - entrance2Position.x));

        transform.position = center;
        transform.localScale = new Vector3(length[1], width, 1);
        // The rotation is set outright rather than added with Rotate, so repeated calls while
        // placing a lane do not pile up angle.
        transform.rotation =  Quaternion.Euler(new Vector3(0, 0, angle));
        wormhole1.SetActive(false);
        wormhole2.SetActive(false);

    }

}
