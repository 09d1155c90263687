/*
 * Moves a player character over a tile grid toward the cell that was clicked or tapped. Releasing
 * the mouse turns the pointer position into a target cell and starts SetPath, a greedy search that
 * takes one step per frame: it uses ladders to reach the target row, then steps sideways, and
 * reverses direction once when blocked. The cells it reaches become a stack of world positions.
 * GetTargetPos pops them one at a time, and PlayerMovement slides the character toward each one,
 * popping the next on arrival. The move flag is shared by all three: it ends the search loop and
 * gates movement. Initialize must supply the level's grid and tilemaps before Start and Update
 * run, and the trigger callbacks end the level on traps, enemies or the finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;


namespace BrinoTra
{
    public class CharacterController : MonoBehaviour
    {
        /// <summary>
        /// These are copied from LevelManager in Initialize. Platform and door tiles block the
        /// search, and ladder tiles allow vertical steps.
        /// </summary>
        protected Grid grid;
        protected Tilemap platformMap;
        protected Tilemap ladderMap;
        protected Tilemap doorMap;
        protected ParticleSystem pointer;

        /// <summary>
        /// Its isPlay flag gates input, movement and the win and lose triggers.
        /// </summary>
        protected LevelManager levelManager;

        public float speed = 10;

        /// <summary>
        /// The cell fixed when the click is handled; SetPath compares every step against it.
        /// </summary>
        private Vector3Int targetGrid;
        /// <summary>
        /// The world position of the current movement goal. It is first the snapped click point,
        /// then each popped waypoint.
        /// </summary>
        public Vector3 targetPos;

        /// <summary>
        /// Waypoints in travel order with the next one on top. SetPath fills it and GetTargetPos
        /// drains it.
        /// </summary>
        private Stack<Vector3> targetPath = new Stack<Vector3>();

        private SpriteRenderer charRender;
        private Animator animator;
        /// <summary>
        /// True while sliding toward targetPos. Setting it also ends the SetPath loop, so a
        /// finished search and an active move are the same state.
        /// </summary>
        private bool move;
        /// <summary>
        /// Kept so that a new click can stop an unfinished search before starting another.
        /// </summary>
        private Coroutine pathRoutine;

        // Start is called before the first frame update
        void Start()
        {
            move = false;
            animator = GetComponent<Animator>();
            charRender = GetComponent<SpriteRenderer>();
            // grid is set by Initialize, which LevelManager calls right after Instantiate and
            // therefore before this Start runs.
            transform.position = TileCalculator.SnapWorldPosition(grid, transform.position);
        }

        public void Initialize(LevelManager manager)
        {
            levelManager = manager;
            grid = manager.grid;
            platformMap = manager.platformMap;
            ladderMap = manager.ladderMap;
            doorMap = manager.doorMap;
            pointer = manager.pointer;
        }


        // Update is called once per frame
        void Update()
        {
            // After a win or loss isPlay is false, so the character ignores clicks and stops
            // partway along its path.
            if (!levelManager.isPlay) return;

            GetPlayerInput();
            PlayerMovement();
        }

        void GetPlayerInput()
        {
            // Get player inputs and convert it to world position and path position
            if (Input.GetMouseButtonUp(0))
            {
                // Only one search may run at a time; an old one would keep filling the same
                // targetPath.
                if (pathRoutine != null) StopCoroutine(pathRoutine);
                targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // The click point is snapped before WorldToCell, so the pointer effect and the
                // target cell use the same aligned position.
                targetPos = TileCalculator.SnapWorldPosition(targetPos);
                targetGrid = grid.WorldToCell(targetPos);
                pathRoutine = StartCoroutine(SetPath());
            }
        }

        IEnumerator SetPath()
        {
            Vector3Int gridNow = grid.WorldToCell(transform.position);
            Vector3Int posChar = gridNow;
            // posChar only picks the sideways direction and is never updated during the search.
            // When the target is in the same column, it is shifted one cell left so that the
            // search first tries stepping right.
            if (posChar.x == targetGrid.x) posChar.x -= 1;

            // A trail of START and PATH entries. A blocked sideways step rewinds to its top entry,
            // and on success its PATH entries become waypoints.
            Stack<VisitedGrid> visitedGrid = new Stack<VisitedGrid>();
            int point = 0;
            bool targetDoor = false;

            // Clearing move and the old waypoints halts the character while the new route is
            // searched.
            move = false;
            targetPath.Clear();

            // Check target is available and don't have any competition with other tilemap
            if (platformMap.HasTile(targetGrid))
            {
                // A target inside a platform tile is rejected before any search runs.
                UIManager.instance.ShowInfo("You can't go there");
                Debug.Log("Can't go there");
                yield break;
            }

            if (doorMap.HasTile(targetGrid))
            {
                Debug.Log("Door Tile here");
                LockDoorControl door = levelManager.GetDoor(targetGrid);
                // A door cell is a valid target only if it is registered and a matching key is
                // held. CanOpenDoor is called without spending, so the key is used only when the
                // character touches the door.
                targetDoor = door && levelManager.CanOpenDoor(door);

                if (!targetDoor) // if player don't have key it can't go there
                {
                    UIManager.instance.ShowInfo("The door is locked");
                    yield break;
                }
            }
            else
            {
                // Only ordinary targets get the pointer effect; door targets get none.
                pointer.transform.position = targetPos;
                pointer.Play();
            }

            visitedGrid.Push(new VisitedGrid(gridNow, point, VisitedGrid.Flag.START));

            // While false, sideways steps follow posChar's direction. Once true, the direction is
            // reversed after one blocked step, and a second block aborts the search.
            bool changeRoute = false; // Flag, for changing route, prevent from stuck
            Vector3Int tempGrid = gridNow;
            while (!move)
            {
                // Each pass tries one vertical move (a whole ladder run) and then one sideways
                // cell, then yields a frame.
                tempGrid = gridNow;
                if (gridNow.y < targetGrid.y)
                {
                    tempGrid.y += 1;
                    if (ladderMap.HasTile(tempGrid))
                    {
                        // The cell before the climb and the cell after it are both pushed as PATH,
                        // so the character moves straight along the ladder between them.
                        visitedGrid.Push(new VisitedGrid(gridNow, point, VisitedGrid.Flag.PATH));

                        // Go up to ladder as highest as possible
                        while (ladderMap.HasTile(tempGrid) && tempGrid.y < targetGrid.y)
                        {
                            // Example: from row 0 toward row 3 with ladder tiles on rows 1 to 5,
                            // tempGrid goes 1, 2, 3 and stops at the target row, adding 2 points.
                            point += 1;
                            tempGrid.y += 1;
                        }

                        // Check the top layer if it's platform or door
                        if (doorMap.HasTile(tempGrid) && tempGrid == targetGrid && targetDoor)
                        {
                            // A door at the exact target whose key is held is a valid landing
                            // cell, so the search does not back off from it.
                            Debug.Log(tempGrid + " == " + targetGrid);
                        }
                        else if (platformMap.HasTile(tempGrid) || doorMap.HasTile(tempGrid))
                        {
                            // Landing inside a platform or a closed door steps back one row. With
                            // ladder tiles on rows 1 and 2 and a platform on row 3, the climb ends
                            // on row 2.
                            tempGrid.y -= 1;
                        }

                        gridNow = tempGrid;
                        visitedGrid.Push(new VisitedGrid(gridNow, point, VisitedGrid.Flag.PATH));
                        changeRoute = false;
                    }
                }
                else if (gridNow.y > targetGrid.y)
                {
                    tempGrid.y -= 1;
                    if (ladderMap.HasTile(tempGrid))
                    {
                        visitedGrid.Push(new VisitedGrid(gridNow, point, VisitedGrid.Flag.PATH));

                        // Go down to ladder as low as possible
                        while (ladderMap.HasTile(tempGrid) && tempGrid.y > targetGrid.y)
                        {
                            // The mirror of the climb: it descends while on ladder tiles and above
                            // the target row.
                            point += 1;
                            tempGrid.y -= 1;
                        }

                        // Check the bottom layer if it's platform or door
                        if (doorMap.HasTile(tempGrid) && tempGrid == targetGrid && targetDoor)
                        {
                            Debug.Log(tempGrid + " == " + targetGrid);
                        }
                        else if (platformMap.HasTile(tempGrid) || doorMap.HasTile(tempGrid))
                        {
                            // Backs up one row if the lowest cell reached is solid.
                            tempGrid.y += 1;
                        }

                        gridNow = tempGrid;
                        visitedGrid.Push(new VisitedGrid(gridNow, point, VisitedGrid.Flag.PATH));
                        changeRoute = false;
                    }
                }


                tempGrid = gridNow; // Set new gridNow from first loop
                // Moves right when posChar started left of the target and left when it started
                // right; changeRoute swaps the two.
                if ((posChar.x < targetGrid.x && !changeRoute) || (posChar.x > targetGrid.x && changeRoute))
                {
                    tempGrid.x += 1;
                    if (doorMap.HasTile(tempGrid) && tempGrid == targetGrid && targetDoor)
                    {
                        point += 1; // Give more points because player get key
                    }
                    else if (platformMap.HasTile(tempGrid) || doorMap.HasTile(tempGrid))
                    {
                        if (!changeRoute) // first time for changing route (obstacle detected)
                        {
                            Debug.Log(visitedGrid.Count);
                            // Every pushed entry is START or PATH, so the first pop ends this
                            // loop. That entry is pushed back, the search returns to that last
                            // waypoint and point drops by one. Example: start (0,0), target (3,0),
                            // wall at (2,0): the second pass is blocked, rewinds to (0,0) and then
                            // heads left.
                            while (visitedGrid.Count > 0)
                            {
                                point -= 1;
                                VisitedGrid tempVisited = visitedGrid.Pop();

                                switch (tempVisited.flag)
                                {
                                    case VisitedGrid.Flag.START:
                                    case VisitedGrid.Flag.PATH:
                                        changeRoute = true;
                                        break;
                                }

                                if (changeRoute)
                                {
                                    Debug.Log("Change Route");
                                    visitedGrid.Push(tempVisited);
                                    tempGrid.x = tempVisited.x;
                                    tempGrid.y = tempVisited.y;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Blocked again after reversing, so the target is reported unreachable
                            // and the search ends with no move.
                            UIManager.instance.ShowInfo("You can't go there");
                            Debug.Log("Can't go there");
                            yield break;
                        }
                    }
                    else
                    {
                        // A free cell is entered and scores a point.
                        point += 1;
                    }
                    gridNow = tempGrid;
                }
                else if ((posChar.x > targetGrid.x && !changeRoute) || (posChar.x < targetGrid.x && changeRoute))
                {
                    // Same as the rightward case, with x decreasing.
                    tempGrid.x -= 1;
                    if (doorMap.HasTile(tempGrid) && tempGrid == targetGrid && targetDoor)
                    {
                        Debug.Log(tempGrid + " == " + targetGrid);
                        point += 1;
                    }
                    else if (platformMap.HasTile(tempGrid) || doorMap.HasTile(tempGrid))
                    {
                        if (!changeRoute) // first time for changing route
                        {
                            while (visitedGrid.Count > 0)
                            {
                                point -= 1;
                                VisitedGrid tempVisited = visitedGrid.Pop();

                                switch (tempVisited.flag)
                                {
                                    case VisitedGrid.Flag.START:
                                    case VisitedGrid.Flag.PATH:
                                        changeRoute = true;
                                        break;
                                }

                                if (changeRoute)
                                {
                                    visitedGrid.Push(tempVisited);
                                    tempGrid.x = tempVisited.x;
                                    tempGrid.y = tempVisited.y;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            UIManager.instance.ShowInfo("You can't go there");
                            Debug.Log("Can't go there");
                            yield break;
                        }
                    }
                    else
                    {
                        point += 1;
                    }
                    gridNow = tempGrid;
                }


                // On reaching the target, the final cell is pushed and then the whole stack is
                // popped. Pushing the PATH cells onto targetPath reverses them, so the earliest
                // waypoint ends up on top. START is dropped because the character already stands
                // there.
                if (gridNow.x == targetGrid.x && gridNow.y == targetGrid.y)
                {
                    visitedGrid.Push(new VisitedGrid(gridNow, point, VisitedGrid.Flag.PATH));
                    while (visitedGrid.Count > 0)
                    {
                        VisitedGrid tempVisited = visitedGrid.Pop();
                        if (tempVisited.flag == VisitedGrid.Flag.PATH)
                        {
                            tempGrid.x = tempVisited.x;
                            tempGrid.y = tempVisited.y;
                            targetPath.Push(grid.GetCellCenterWorld(tempGrid));
                        }
                    }
                    // GetTargetPos sets move, which ends this loop after the yield.
                    GetTargetPos();
                }
                // One iteration per frame spreads the search over several frames and lets a new
                // click stop it.
                yield return null;
            }
        }

        /// <summary>
        /// Pops the next waypoint and sets facing and animator speeds; with none left, it stops and
        /// zeroes both speeds. flipX is false when heading left and true otherwise, so a purely
        /// vertical step faces right. SpeedY changes only for steps more than one unit up or down,
        /// so shorter steps keep the previous value.
        /// </summary>
        void GetTargetPos()
        {
            // Get the target position from visitedGrid and flip sprite to left
            // if going to right or flip to right if going to left
            if (targetPath.Count > 0)
            {
                targetPos = targetPath.Pop();
                move = true;
                if (targetPos.x < transform.position.x)
                {
                    charRender.flipX = false;
                }
                else
                {
                    charRender.flipX = true;
                }
                if (targetPos.y - transform.position.y < -1)
                {
                    animator.SetFloat("SpeedY", -1);
                }
                else if (targetPos.y - transform.position.y > 1)
                {
                    animator.SetFloat("SpeedY", 1);
                }
                animator.SetFloat("SpeedX", 1);
            }
            else
            {
                move = false;
                animator.SetFloat("SpeedX", 0);
                animator.SetFloat("SpeedY", 0);
            }
        }

        /// <summary>
        /// This runs on every physics step while overlapping, so a trap that turns active while the
        /// character stands on it still ends the level.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if (!levelManager.isPlay) return;

            // Check player collide with trap
            if (other.tag == "Trap")
            {
                TimerTrap trap = other.GetComponent<TimerTrap>();
                if (trap.isActive)
                {
                    // Stops movement and plays the death animation; LosePop then clears isPlay,
                    // which blocks further input.
                    move = false;
                    animator.SetFloat("SpeedX", 0);
                    animator.SetFloat("SpeedY", 0);

                    animator.SetBool("Death", true);
                    UIManager.instance.LosePop();
                }
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!levelManager.isPlay) return;

            // Ladder and finish objects are matched by name, enemies by tag.
            if (other.name == "Ladder")
            {
                animator.SetBool("Ladder", true);
            }

            // Check player collide with finish door
            if (other.name == "Finish")
            {
                move = false;
                animator.SetFloat("SpeedX", 0);
                animator.SetFloat("SpeedY", 0);
                animator.SetBool("Win", true);
                UIManager.instance.WinPop();
            }

            // Check player collide with enemy
            if (other.tag == "Enemy")
            {
                move = false;
                animator.SetFloat("SpeedX", 0);
                animator.SetFloat("SpeedY", 0);
                animator.SetBool("Death", true);
                UIManager.instance.LosePop();
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            // There is no isPlay check here, so the ladder animation flag is cleared even after
            // the level ends.
            if (other.name == "Ladder")
            {
                animator.SetBool("Ladder", false);
            }
        }

        void PlayerMovement()
        {
            // For moving player to pointed position
            if(move)
            {
                // MoveTowards returns exactly targetPos once it is within one frame's step, so
                // this equality check is reached and the next waypoint is popped.
                transform.position = Vector2.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
                if(transform.position == targetPos) 
                {
                    move = false;
                    GetTargetPos();
                }
            }
        }

        // Class for tracing position and point for each grid is visited
        public class VisitedGrid
        {
            /// <summary>
            /// A grid cell copied from a Vector3Int; z is dropped.
            /// </summary>
            public int x;
            public int y;
            /// <summary>
            /// The running step count at push time. The route itself is built from flags and
            /// positions.
            /// </summary>
            public int point;
            public Flag flag;

            /// <summary>
            /// START marks the search origin and PATH marks waypoints; only PATH entries become
            /// movement targets.
            /// </summary>
            public enum Flag
            {
                NONE, // 0
                START, // 1
                SAFE, // 2
                PATH, // 3
                STOP // 4
            }

            public VisitedGrid(Vector3Int pos, int _point, Flag _flag)
            {
                this.x = pos.x;
                this.y = pos.y;
                this.point = _point;
                this.flag = _flag;
            }
        }
    }
}
