/*
 * Runs a match-three board on a Unity UI canvas. It lays out a square grid of tiles, turns taps
 * and drags into selecting and swapping adjacent tiles, and finds runs of three or more equal
 * values below SETTING_LAST_DENSITY. It merges touching runs, pops them into one tile of value+1,
 * drops the tiles above into the gaps and refills from a hidden upper half. Control runs from
 * OnPointerDown through coroutines that poll the tile animators: wait for the swap, then loop
 * FindAllMatches, PopTiles and Fall until no run is left. All steps share the tiles array, the
 * static selection fields and IsAnimatingLock, which blocks input until a turn ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene component for the board; it receives pointer events on its own RectTransform, and every
/// tile, frame and effect is parented under it, so local positions are measured from this rect.
/// </summary>
public class BoardManager : MonoBehaviour, IPointerDownHandler, IDragHandler
{
	/// <summary>
	/// Set in Start to this component. CreateBoard and FallingProcess reach the board through it,
	/// so it must be assigned before CreateBoard runs.
	/// </summary>
	public static BoardManager instance;
    public int[,] DBG_BOARD;
    /// <summary>
    /// One run of equal tiles found by FindAllMatches. After merging, it can cover an L, T or cross
    /// shape made of several straight runs.
    /// </summary>
    public class Match {
        /// <summary>
        /// Grid cell: x is the column and y the row, with y = 0 at the bottom of the board.
        /// </summary>
        public struct pos_index {
            public int x, y;
            public pos_index(int x1, int y1) {
                x = x1;
                y = y1;
            }
        };

        /// <summary>
        /// Tile value shared by every cell in the match. PopTiles creates value + 1 at the upgrade
        /// cell.
        /// </summary>
        public int value { get; set; }
        /// <summary>
        /// Cells removed when the match pops. Merged matches hold each shared cell once, because
        /// Union compares the struct fields.
        /// </summary>
        public List<pos_index> match_tiles = new List<pos_index>();
        /// <summary>
        /// Candidate cells for the upgraded tile. DetermineUpgradePos cuts this list to exactly one
        /// entry before PopTiles reads index 0.
        /// </summary>
        public List<pos_index> match_upgrade_tiles = new List<pos_index>();
        /// <summary>
        /// Set the first time UpdateUpgradeTiles swaps the midpoint candidates for shared cells, so
        /// later merges append instead of clearing the list again.
        /// </summary>
        public bool was_merged = false;
        /// <summary>
        /// True when the upgrade cell is a tile the player just swapped. It then overrides midpoint
        /// and intersection choices during merging.
        /// </summary>
        public bool original_pos = false;
    }

    /// <summary>
    /// Its scaleFactor converts local tile units into the screen pixels used by pointer events.
    /// </summary>
    private Canvas main_canvas;

    /// <summary>
    /// Indexed by tile_value in CreateTile. Runs only form below SETTING_LAST_DENSITY, so the
    /// largest value created is SETTING_LAST_DENSITY, and that must stay within this array.
    /// </summary>
    public Sprite[] sprites_array = new Sprite[9];
    
    public List<int> tile_values_list = new List<int>{0,1,2,3,4,5,6,7,8};

    /// <summary>
    /// Each instant_* field is a prefab that is cloned with Instantiate. The matching field without
    /// the prefix holds the latest live clone.
    /// </summary>
    public GameObject instant_tile;
    public GameObject instant_red_square;
    GameObject red_square;
    public GameObject instant_fusion;
    GameObject fusion;
    public GameObject instant_frame_bottom;
    GameObject frame_bottom;
    public GameObject instant_frame_right;
    GameObject frame_right;
    public GameObject instant_frame_left;
    GameObject frame_left;

    public GameObject instant_minus_one_text;
    GameObject minus_one_text;
    public GameObject instant_zero_text;
    GameObject zero_text;
    public GameObject instant_plus_one_text;
    GameObject plus_one_text;
    /// <summary>
    /// Parent for the floating -1, 0 and +1 texts spawned by VisualizeMovesCounter.
    /// </summary>
    public GameObject moveCounterImage;

    public GameObject instant_match_3_lights;
    GameObject match_3_lights;
    public GameObject instant_match_4_lights;
    GameObject match_4_lights;
    public GameObject instant_match_5_lights;
    GameObject match_5_lights;

    /// <summary>
    /// Marker placed above every column in game mode 1 to show the preview row.
    /// </summary>
    public GameObject instant_red_line;

    /// <summary>
    /// Both dimensions come from SETTING_BOARD_TILES, so the visible board is square.
    /// </summary>
    int board_tiles_x;
    int board_tiles_y;

    /// <summary>
    /// Edge of one tile in the board's local units, forced even in CreateBoard. scaled_tile_size is
    /// the same length in screen pixels and is used to map pointer positions to cells.
    /// </summary>
    public int tile_size;
    public float scaled_tile_size;
    /// <summary>
    /// Margins in local units that centre the grid inside the rect. Every placement adds them to
    /// tile_size * index.
    /// </summary>
    int start_offset_X;
    int start_offset_Y;
    /// <summary>
    /// The pointer math subtracts this from eventData.position, which is in screen pixels, so cell
    /// lookup assumes this world point lines up with screen pixel coordinates.
    /// </summary>
    Vector2 first_tile_LL_coord;

    /// <summary>
    /// Set at the start of handling a press. Each early return clears it, and so does the coroutine
    /// that finishes a swap. While it is set, further presses and drags are ignored.
    /// </summary>
    public bool IsAnimatingLock
    {
        get;
        set;
    }

    /// <summary>
    /// previous_tile is non-null only while one tile is selected and waiting for a second press.
    /// Being static, the selection is shared by every BoardManager.
    /// </summary>
    static Tile previous_tile = null, chosen_tile = null;
    /// <summary>
    /// index_x/index_y hold the cell last handled by OnPointerDown, and OnDrag compares against
    /// them. previousSelected_x/y hold the first selected cell of the pending swap.
    /// </summary>
    static int previousSelected_x, previousSelected_y, index_x, index_y;

    /// <summary>
    /// Holds the two cells of the swap being resolved: the second-pressed cell first, the
    /// first-selected cell second. With exactly two entries, SetOriginalUpgradeMark puts upgrades
    /// on a swapped cell. FallingProcess clears it before the first Fall, so cascades after that
    /// use midpoint placement.
    /// </summary>
    List<Match.pos_index> swapped_tiles_indexes = new List<Match.pos_index>();
    /// <summary>
    /// Counts how many upgraded tiles PopTiles placed on each swapped cell, in the same order as
    /// swapped_tiles_indexes. It breaks ties when both swapped cells end up in one match.
    /// </summary>
    int[] swapped_tile_upgraded = new int[2];

    /// <summary>
    /// Indexed [column, row] with twice as many rows as are visible. Rows at or above board_tiles_y
    /// hold hidden refill tiles that drop in during Fall. In the visible half a null marks a popped
    /// cell until Fall compacts the column.
    /// </summary>
    GameObject[,] tiles;
    /// <summary>
    /// Result of AreNoMatchesNextTurn. When true, OnPointerDown accepts any swap of two different
    /// adjacent values as a paid move instead of requiring a match.
    /// </summary>
    bool no_matches_flag = false;

    //create board and start functional process
    void Start()
    {
        // Must come before CreateBoard, which reads the RectTransform through instance.
        instance = GetComponent<BoardManager>();
        
        GameObject canvasHolder = GameObject.FindWithTag("MainCanvas");
        if (canvasHolder == null) {
        	Debug.LogError("holder for Canvas is null :(");
        }
        main_canvas = canvasHolder.GetComponent<Canvas>();
        if (main_canvas == null) {
        	Debug.LogError("canvas is null :(");
        }

        CreateBoard();
        // Input is accepted only after the whole grid exists.
        IsAnimatingLock = false; //screen lock while animating
    }

    //creating game board matrix 
    private void CreateBoard()
    {        
    	board_tiles_x = GameParameters.SETTING_BOARD_TILES;
    	board_tiles_y = GameParameters.SETTING_BOARD_TILES;
        // The second dimension is doubled so a full column of refills already exists above the
        // visible rows.
        tiles = new GameObject[board_tiles_x, board_tiles_y * 2];

        //Determine the tile size by the rect area given to board
        RectTransform rect = instance.GetComponent<RectTransform>();
        int max_width = (int)Mathf.Floor(rect.rect.width);
        int max_height = (int)Mathf.Floor(rect.rect.height); 
        
        // The height is divided by one more row than the board has, so one tile row of space is
        // left free. Example: an 800 x 900 rect with 8 tiles gives min(800/8, 900/9) = 100, which
        // becomes 99 and then 98 in the steps below. The divisions are integer, so the Floor does
        // not change the result.
        tile_size = (int)Mathf.Floor(Mathf.Min(max_width 
                                                 / board_tiles_x, max_height 
                                                 / (board_tiles_y + 1))); 
     
      
        tile_size--; //because of some rounding
        if (tile_size % 2 == 1) {
        	// An even size also keeps tile_size/2 exact, which scaleOverTime uses to shrink pop
        	// effects toward the tile centre.
        	tile_size--; //making tile_size even , so matches are on corners of tiles and not in the middle
        }

        // Pointer events report screen pixels, while tile_size is in canvas units. Example:
        // tile_size 98 at scaleFactor 1.5 gives 147 pixels per cell.
        scaled_tile_size = tile_size * main_canvas.scaleFactor;

        //determin the margin of the board
        start_offset_X = (int)Mathf.Floor((max_width - (board_tiles_x * tile_size)) / 2);
        start_offset_Y = (int)Mathf.Floor((max_height - ((board_tiles_y + 1) * tile_size)) / 2);

        // A negative margin means the grid is wider or taller than the rect. It is clamped so
        // tiles start at the rect edge, and the overflow is logged.
        if (start_offset_X < 0) {
        	start_offset_X = 0;
        	Debug.LogError("DallavoError : start_offset_X is less than 0.. start_offset_X,Y is " + start_offset_X + "," + start_offset_Y);
        }
        if (start_offset_Y < 0) {
        	start_offset_Y = 0;
        	Debug.LogError("DallavoError : start_offset_Y is less than 0.. start_offset_X,Y is " + start_offset_X + "," + start_offset_Y);
        }
        

        //determine the world position of the lower left corner of the first tile
        Vector3 board_start = transform.TransformPoint(start_offset_X, start_offset_Y, 0);
       
        
        first_tile_LL_coord.x = board_start.x;
        first_tile_LL_coord.y = board_start.y;
        
        Debug.Log("first tile LL corner at " + first_tile_LL_coord.x + "," + first_tile_LL_coord.y);
        //instantiate frame
        frame_bottom = Instantiate(instant_frame_bottom);
        frame_bottom.transform.SetParent(transform, false);
        frame_bottom.transform.localPosition = new Vector3(start_offset_X, start_offset_Y - 3, 0); //-3 so perfect fit    
        // The scale assumes a frame prefab sized for one GameParameters.TILE_SIZE tile. The bottom
        // frame is stretched to board_tiles_x tiles wide and one tile high.
        frame_bottom.GetComponent<RectTransform>().localScale = new Vector3(((float)board_tiles_x * tile_size) / GameParameters.TILE_SIZE, (float)tile_size / GameParameters.TILE_SIZE, 1); 
        
        frame_right = Instantiate(instant_frame_right);
        frame_right.transform.SetParent(transform, false);
        frame_right.transform.localPosition = new Vector3(start_offset_X + tile_size * board_tiles_x, start_offset_Y - 3, 0); //3 so perfect fit
        frame_right.GetComponent<RectTransform>().localScale = new Vector3((float)tile_size / GameParameters.TILE_SIZE, ((float)board_tiles_y * tile_size)  / GameParameters.TILE_SIZE, 1); 

        frame_left = Instantiate(instant_frame_left);
        frame_left.transform.SetParent(transform, false);
        frame_left.transform.localPosition = new Vector3(start_offset_X - 3, start_offset_Y - 3, 0); //3 so perfect fit
        frame_left.GetComponent<RectTransform>().localScale = new Vector3((float)tile_size / GameParameters.TILE_SIZE, ((float)board_tiles_y * tile_size) / GameParameters.TILE_SIZE, 1); 

        
        //instantiate match lights
        match_3_lights = Instantiate(instant_match_3_lights);
        match_3_lights.transform.SetParent(transform, false);
        // The match indicator column starts 4 units right of the grid. match_3_lights stays
        // active. The 4 and 5 lights stay hidden until FallingProcess sees a run of that size.
        match_3_lights.transform.localPosition = new Vector3(start_offset_X + tile_size*board_tiles_x + 4, start_offset_Y - 3, 0); 

        match_4_lights = Instantiate(instant_match_4_lights);
        match_4_lights.transform.SetParent(transform, false);
        match_4_lights.transform.localPosition = new Vector3(start_offset_X + tile_size*board_tiles_x + 4, start_offset_Y - 3 + 50, 0); 
        match_4_lights.GetComponent<RectTransform>().localScale = new Vector3(1, 
            ((float)board_tiles_y * tile_size - 50f) / 900, 1);
        match_4_lights.SetActive(false);

        // Places the 5-lights halfway up the board height left above the first 50 units. Example:
        // 8 tiles of 98 give (784 - 50) / 2 + 47 = 414.
        float match_5_lights_y = ((float)board_tiles_y * tile_size - 50f) / 2 + 47;
        match_5_lights = Instantiate(instant_match_5_lights);
        match_5_lights.transform.SetParent(transform, false);
        match_5_lights.transform.localPosition = new Vector3(start_offset_X + tile_size*board_tiles_x + 4, start_offset_Y + match_5_lights_y, 0); 
        match_5_lights.GetComponent<RectTransform>().localScale = new Vector3(1, 
            ((float)board_tiles_y * tile_size - 50f) / 900, 1);
        match_5_lights.SetActive(false);

        
        //instantiate tiles with random value
        for (int x = 0; x < board_tiles_x; x++) {

            for (int y = 0; y < board_tiles_y; y++) {

                // The starting board uses only values 0 to 3. At most two values are removed
                // below, so at least two choices always remain.
                List<int> viable_tiles = new List<int>{0,1,2,3};
                
                // If the two tiles below already share a value, that value is removed so no
                // vertical run of three exists at start. Example: rows y-2 and y-1 both 2 leaves
                // {0,1,3}.
                if (y > 1 && tiles[x,y - 1].GetComponent<Tile>().tile_value == tiles[x,y - 2].GetComponent<Tile>().tile_value) {
                    viable_tiles.Remove(tiles[x,y - 1].GetComponent<Tile>().tile_value);
                } //cannot have at start 3 tiles linear in same value
                // Same rule to the left, so no horizontal run of three exists at start. If this
                // removes the value already removed above, Remove finds nothing and the list stays
                // the same.
                if (x > 1 && tiles[x - 1,y].GetComponent<Tile>().tile_value == tiles[x - 2,y].GetComponent<Tile>().tile_value) {
                    viable_tiles.Remove(tiles[x - 1,y].GetComponent<Tile>().tile_value);
                } //cannot have at start 3 tiles linear in same value

                int random_value = viable_tiles[UnityEngine.Random.Range(0,viable_tiles.Count)];

                CreateTile(x,y,random_value,true);
                
            }//end for

        }//end for

        //instantiate rest not seen tiles with random values
        for (int x = 0; x < board_tiles_x; x++) {

            // Hidden rows are filled with no run check. Matches are only searched in the visible
            // rows, and these tiles are rechecked once they fall in.
            for (int y = board_tiles_y; y < board_tiles_y*2; y++) {

                CreateDefaultUpperTile(x,y);
                
            }//end for

        }//end for

        // Mode 1 shows the first hidden row as a preview of the next drops, and the red line marks
        // where that row begins.
        if (GameParameters.SETTING_GAME_MODE == 1) {
            RedLineForPredicted();
        }

        //---CHILD FUNCTIONS---
        SetLeftPaneLastDensityEndless();
       
    }//end Board()

    /// <summary>
    /// Fills one cell of the hidden half with a random value from 0 to 3. Used at start and for the
    /// refills Fall creates at the top of each column.
    /// </summary>
    void CreateDefaultUpperTile(int x,int y) {

        List<int> upper_tiles_list = new List<int>{0,1,2,3}; 
        int random_upper_tile = upper_tiles_list[UnityEngine.Random.Range(0,upper_tiles_list.Count)]; 
            
        // Only the preview row directly above the board is visible, and only in mode 1. Every
        // other hidden tile starts fully transparent.
        if (GameParameters.SETTING_GAME_MODE == 1 && y == board_tiles_y) {
            CreateTile(x,y,random_upper_tile,true);
        } else {
            CreateTile(x,y,random_upper_tile,false);
        }

    }

    /// <summary>
    /// Clones a tile prefab into cell (x, y): it sets the value, sprite, animation speed, local
    /// position and scale. Any reference already in the slot is replaced, not destroyed, so callers
    /// must have destroyed or moved the old tile first.
    /// </summary>
    void CreateTile(int x, int y, int tile_value, bool visible) {
        GameObject tile = Instantiate(instant_tile);
        if(!visible) {
        	// Alpha 0 keeps hidden-half tiles invisible. Fall sets alpha back to 1 for tiles that
        	// enter the visible rows.
        	tile.GetComponent<CanvasRenderer>().SetAlpha(0);
        }
        tiles[x,y] = tile;

        tile.GetComponent<Tile>().tile_value = tile_value;
        // Throws if tile_value is outside sprites_array.
        tile.GetComponent<Image>().sprite = sprites_array[tile_value];
        
        tile.GetComponent<Tile>().animator.speed = GameParameters.ANIMATION_SPEED;
        

        tile.transform.SetParent(transform, false);
        
        // The tile's local position is its cell's lower-left corner, the same formula used for the
        // red square, fusion effect and marker.
        tile.transform.localPosition = new Vector3(start_offset_X + tile_size * x, start_offset_Y + tile_size * y, 0);
        tile.transform.localRotation = Quaternion.identity;
        
        tiles[x,y].GetComponent<RectTransform>().localScale = new Vector3((float)tile_size/GameParameters.TILE_SIZE, (float)tile_size/GameParameters.TILE_SIZE, 1); 

        return;

    }//end CreateTile

    /// <summary>
    /// Turns a swipe into presses. Each time the pointer enters a new on-board cell, it runs the
    /// same handling as a tap. Dragging from a selected tile into its neighbour therefore acts as a
    /// second press and swaps them.
    /// </summary>
    public void OnDrag (PointerEventData eventData) {

        Debug.Log("Mouse Drag at " + eventData.position.x +
             "," + eventData.position.y + ". Lock is : " + IsAnimatingLock);

        // Example: pointer x 350, board corner x 20, 98 pixels per cell gives FloorToInt(330/98) =
        // 3.
        int drag_x = Mathf.FloorToInt((eventData.position.x - first_tile_LL_coord.x) / scaled_tile_size);
        int drag_y = Mathf.FloorToInt((eventData.position.y - first_tile_LL_coord.y) / scaled_tile_size);
        // index_x/index_y change only when OnPointerDown gets past its lock checks, so while the
        // board is locked every drag event retries.
        if (drag_x == index_x && drag_y == index_y ) {
            return; //swipe is still in the tile that was last pressed
        }
        if (drag_x >= board_tiles_x || drag_y >= board_tiles_y || drag_x < 0 || drag_y < 0) { //out of bounds , off-board swipe
            return; 
        }
        // Off-board cells were rejected above, so only in-grid cells reach OnPointerDown from a
        // drag.
        OnPointerDown(eventData); //call same function as on mouse down
    }

    /// <summary>
    /// Two-press state machine. The first press selects a tile and shows a red square; pressing it
    /// again deselects. A second press on another tile clears the selection and swaps if the two
    /// are adjacent with different values. Every early return releases IsAnimatingLock. A swap
    /// keeps it held until the coroutine started here finishes.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {  
        Debug.Log("Mouse Down at " + eventData.position.x + 
            "," + eventData.position.y + ". Lock is : " + IsAnimatingLock);

        // Ends before taking the lock, so input stays blocked while the game is over or the menu
        // dialog is open.
        if (GameManager.instance.gameOver || GUIManager.instance.MenuDialogPanel.activeSelf == true) {
            return; 
        }
        
        if (IsAnimatingLock) {
            return;
        } else {
            IsAnimatingLock = true;
        }

        //check what tile was pressed
        index_x = Mathf.FloorToInt((eventData.position.x - first_tile_LL_coord.x) / scaled_tile_size);
        index_y = Mathf.FloorToInt((eventData.position.y - first_tile_LL_coord.y) / scaled_tile_size);
        if (index_x >= board_tiles_x || index_y >= board_tiles_y || index_x < 0 || index_y < 0) { //out of bounds
            IsAnimatingLock = false;
            return; 
        } //else continue

        // Cells here are visible rows, which are not null between turns because Fall refills every
        // gap before the lock is released.
        chosen_tile = tiles[index_x,index_y].GetComponent<Tile>();

        //chosen tile was selected, so deselect it, do nothing
        if (chosen_tile.isSelected == true) {
            chosen_tile.Deselect();
            RedSquare(false, 0 , 0);
            previous_tile = null;
            IsAnimatingLock = false;
            return;
        }
        
        //no previous selected tile (this is the first press  after last match process), so select it and change  is selected boolean (static)
        if (previous_tile == null) {
        	chosen_tile.Select();
            RedSquare(true, index_x, index_y);
            previous_tile = chosen_tile;
            previousSelected_x = index_x;
            previousSelected_y = index_y;
            IsAnimatingLock = false;
            return;
        }

        //this is the second press after previous match process so swap
        if (previous_tile != null) {
            previous_tile.Deselect();
            RedSquare(false, 0, 0);
            previous_tile = null;
            
            //swap if not same value or 1 tile diff, else do NOT, do nothing
            if ( (tiles[index_x,index_y].GetComponent<Tile>().tile_value == tiles[previousSelected_x,previousSelected_y].GetComponent<Tile>().tile_value)
                        || (is_adjucent(index_x,index_y,previousSelected_x, previousSelected_y) == false)
                             ) { 
                IsAnimatingLock = false;
                return;
            } else { //swap can be done, do Swap with animations
                // The animation starts before the array swap, and both touch the same two tiles.
                // From here on the array already holds each tile at its new cell while its
                // transform is still animating.
                swap_animation();
                swap_in_tiles_array();
            }
            
            //else SWAP DONE , do:
            //no matches on swap : swap back and play angry animation OR count move << '-'
            if (no_matches_flag == true) {
                // In mode 2 a forced swap that completes the endless row on row 0 is resolved like
                // a matching swap, with the swapped cells recorded for upgrade placement.
                if (GameParameters.SETTING_GAME_MODE == 2 && has_endless_match() == true) {
                    Debug.Log("Endless match found on NO_MATCHES swap");
                    swapped_tiles_indexes = new List<Match.pos_index>();
                    swapped_tile_upgraded[0] = 0;
                    swapped_tile_upgraded[1] = 0;
                    swapped_tiles_indexes.Add(new Match.pos_index(index_x, index_y));
                    swapped_tiles_indexes.Add(new Match.pos_index(previousSelected_x, previousSelected_y));
                    StartCoroutine(wait_anim_end_then_fall(GameParameters.WAIT_ANIM_END_SAMPLE_TIME));
                    return;
                }
                // Any other forced swap costs one move and adds a point. The no-move flag is
                // recomputed on the new layout and sent to the GUI.
                GUIManager.instance.Score++;
                GUIManager.instance.MoveCounter--;
                VisualizeMovesCounter(-1);
                no_matches_flag = AreNoMatchesNextTurn();
                StartCoroutine(wait_anim_end_only(GameParameters.WAIT_ANIM_END_SAMPLE_TIME));

                GUIManager.instance.SetNoMoves(no_matches_flag);
                
                
            } else if (is_matches_on_board(false) == false)  {  
                Debug.Log("Swap : No matches found , swapping back");
                StartCoroutine(wait_anim_end_then_swap_back(GameParameters.WAIT_ANIM_END_SAMPLE_TIME));
                
            } else { //swap was OK with matches, falling process, 
                Debug.Log("Swap : Matches found on swap");
                // The second-pressed cell becomes entry 0 and the first-selected cell entry 1.
                // Both upgrade counters restart for the new turn.
                swapped_tiles_indexes = new List<Match.pos_index>();
                swapped_tile_upgraded[0] = 0;
                swapped_tile_upgraded[1] = 0;
                swapped_tiles_indexes.Add(new Match.pos_index(index_x, index_y));
                swapped_tiles_indexes.Add(new Match.pos_index(previousSelected_x, previousSelected_y));
                StartCoroutine(wait_anim_end_then_fall(GameParameters.WAIT_ANIM_END_SAMPLE_TIME));
               
            }   
        }
    }//end OnPointerDown

    //determine if 2 tiles are adjucent in the matrix
    bool is_adjucent(int in_x, int in_y, int pr_x, int pr_y) {

        // True only for orthogonal neighbours exactly one cell apart. Diagonals and the same cell
        // return false.
        if ((in_x == pr_x && Mathf.Abs(in_y - pr_y) == 1) ||
            (in_y == pr_y && Mathf.Abs(in_x - pr_x) == 1) 
            ) {

            return true;
        }
        
        return false;

    }//end is_adjucent

    /// <summary>
    /// Chooses trigger names from where the first-selected cell lies relative to the second-pressed
    /// one, so each tile animates toward the other. Example: previousSelected_x = index_x - 1 means
    /// the previous tile is to the left, so the chosen tile gets swap_left_trigger and the previous
    /// tile swap_right_trigger.
    /// </summary>
    void swap_animation() {

        Tile previous_t_o = tiles[previousSelected_x,previousSelected_y].GetComponent<Tile>();
        Tile chosen_t_o = tiles[index_x,index_y].GetComponent<Tile>();

        if (previousSelected_x == index_x - 1) {
            chosen_t_o.animator.SetTrigger("swap_left_trigger");
            previous_t_o.animator.SetTrigger("swap_right_trigger");
        } else if (previousSelected_x == index_x + 1) {
            chosen_t_o.animator.SetTrigger("swap_right_trigger");
            previous_t_o.animator.SetTrigger("swap_left_trigger");
        } else if (previousSelected_y == index_y - 1) {
            chosen_t_o.animator.SetTrigger("swap_down_trigger");
            previous_t_o.animator.SetTrigger("swap_up_trigger");
        } else if (previousSelected_y == index_y + 1) {
            chosen_t_o.animator.SetTrigger("swap_up_trigger");
            previous_t_o.animator.SetTrigger("swap_down_trigger");
        }

         SFXManager.instance.PlaySFX(Clip.Swap);
    }

    /// <summary>
    /// Swaps only the array references. Transforms move through the animation, and the wait
    /// coroutines or Fall later snap them to their cells.
    /// </summary>
    void swap_in_tiles_array() {

        GameObject swap_tile = tiles[index_x,index_y];
        tiles[index_x,index_y] = tiles[previousSelected_x,previousSelected_y];
        tiles[previousSelected_x,previousSelected_y] = swap_tile;
    }

    /// <summary>
    /// Early-exit search for any run of three equal values below SETTING_LAST_DENSITY in the
    /// visible rows. Columns are scanned bottom to top, then rows left to right. A null cell breaks
    /// a run. With check_endless set in mode 2, a completed endless row also counts.
    /// </summary>
    bool is_matches_on_board(bool check_endless) {
    
        int last_value = -1;
        int match_counter = 1;
        
        for (int x = 0 ; x < board_tiles_x ; x ++) {

            last_value = -1;
            match_counter = 1;

            for (int y = 0 ; y < board_tiles_y ; y ++) {

                // Empty cells appear between PopTiles and Fall. Resetting here keeps runs from
                // joining across a gap.
                if (tiles[x,y] == null) {
                    last_value = -1;
                    match_counter = 1;
                } else if ((last_value == -1) || (tiles[x,y].GetComponent<Tile>().tile_value != last_value)) { //first in column
                    last_value = tiles[x,y].GetComponent<Tile>().tile_value;
                    match_counter = 1;
                } else { //another on in row
                    match_counter++;
                    // Example: a column reading 2,2,2 counts 1,2,3 and returns true at the third
                    // tile if 2 < SETTING_LAST_DENSITY. A run of SETTING_LAST_DENSITY values never
                    // counts here.
                    if (match_counter == 3 && last_value < (GameParameters.SETTING_LAST_DENSITY)) {
                        Debug.Log("is_matches_on_board returns true on colomns");
                        return true;
                    }
                }

            }//end for

        }//end for

        //check on rows now
        for (int y = 0 ; y < board_tiles_y ; y ++) {

            last_value = -1;
            match_counter = 1;

            for (int x = 0 ; x < board_tiles_x ; x ++) {

                if (tiles[x,y] == null) {
                    last_value = -1;
                    match_counter = 1;
                } else if ((last_value == -1) || (tiles[x,y].GetComponent<Tile>().tile_value != last_value)) { //first in column
                    last_value = tiles[x,y].GetComponent<Tile>().tile_value;
                    match_counter = 1;
                } else { //another on in row
                    match_counter++;
                    if (match_counter == 3 && last_value < (GameParameters.SETTING_LAST_DENSITY)) {
                        Debug.Log("is_matches_on_board returns true on rows");
                        return true;
                    }
                }

            }//end for

        }//end for

        if (check_endless == true) { 
            if (GameParameters.SETTING_GAME_MODE == 2) {
                if (has_endless_match() == true) {
                    Debug.Log("is_matches_on_board returns true on ENDLESS MATCH!");
                    return true;
                }
            }
        }
        
        Debug.Log("is_matches_on_board returns false");
        return false;


    }// end is_matches_on_board

    /// <summary>
    /// Row 0 counts as an endless match when every cell from x = 1 to board_tiles_x - 2 holds
    /// SETTING_LAST_DENSITY; the two corner cells are ignored. Example: with 8 columns, x = 1..6
    /// must match, and reaching x = 6 sets the result. With fewer than 3 columns the loop never
    /// runs and the result is false.
    /// </summary>
    bool has_endless_match() {

        bool result_flag = false;
        int row = 0;
        
        for (int x = 1 ; x < board_tiles_x - 1; x ++) {

            if (tiles[x,row] == null || tiles[x,row].GetComponent<Tile>().tile_value != GameParameters.SETTING_LAST_DENSITY) { 
                return false; // not a match!
            } else {
                if (x == board_tiles_x - 2) {
                    result_flag = true; //reached end without exiting , that means match was found
                }
            }

        }//end for

        return result_flag;

    }// end has_endless_match

    /// <summary>
    /// Collects every poppable run into all_matches. It first scans each row left to right, then
    /// each column bottom to top, and adds a Match for every run of three or more. Runs of the same
    /// value that share a cell are merged into one shape. Each result is then given exactly one
    /// upgrade cell, and in mode 2 the endless row is appended as its own match.
    /// </summary>
    void FindAllMatches(List<Match> all_matches) { //MAIN function to process in game matches, for first column matches and so on

        Match match = null;
        int second_tile_value;
        
        List<Match> starting_matches = new List<Match>();
        Debug.Log("Enter FindAllMatches");
        //colomns matches
        for (int y = 0 ; y < board_tiles_y ; y ++) {

            match = new Match();

            // Skips leading empty cells. If fewer than three cells remain after the first tile,
            // the row can hold no run. Example: with 8 columns, a first tile at x = 6 skips the
            // row, while x = 5 still leaves cells 5, 6 and 7.
            int x = 0;
            for (; x < board_tiles_x ; x++) { //will find alone tile or match first tile
                if (tiles[x,y] != null) {
                        break;
                }
            }
            if (x > board_tiles_x - 3) { //min for 3 consecutive
                continue; //impossible to have a match in this row, go to next one
            } else { //at least 3 tiles can be in a match yet
                match.value = tiles[x,y].GetComponent<Tile>().tile_value; //whole match is initialize by this tile and added
                match.match_tiles.Add(new Match.pos_index(x, y));
            }

            int match_counter = 1;
            bool skip_flag = false;

            for (int x1 = x+1 ; x1 < board_tiles_x;x1 ++) {

                // A gap ends the current run. The run was already emitted at its last tile,
                // because the emit test below also fires when the next cell is null.
                if (tiles[x1,y] == null) {
                    skip_flag = true;
                    continue;
                }
                
                // The first tile after a gap starts a new run without being compared to the run
                // before the gap.
                if (skip_flag == true) {
                    skip_flag = false;
                    match = new Match();
                    match.value = tiles[x1,y].GetComponent<Tile>().tile_value;
                    match.match_tiles.Add(new Match.pos_index(x1, y));
                    match_counter = 1;
                    continue;
                }

                second_tile_value = tiles[x1,y].GetComponent<Tile>().tile_value;

                if (match.value == second_tile_value) {
                    match.match_tiles.Add(new Match.pos_index(x1, y));
                    match_counter++;

                    // Emits a run that ends at the board edge or just before a gap. With no
                    // swapped cell in it, the upgrade goes to the middle. Example: a run at x =
                    // 2..4 ending at the edge has x1 = 4 and counter 3, so 4 - 1 = 3. A run of
                    // four at 2..5 picks 5 - 2 = 3.
                    if (match_counter > 2 && match.value < GameParameters.SETTING_LAST_DENSITY &&
                        (x1 == board_tiles_x - 1 || tiles[x1+1,y] == null) ) {
                        SetOriginalUpgradeMark(ref match);
                        if (match.original_pos == false) {
                            match.match_upgrade_tiles.Add(new Match.pos_index(x1-(match_counter/2), y));
                        }
                        starting_matches.Add(match);
                    }

                } else {
                    // The value changed at x1, so the run ended at x1 - 1, hence the extra -1.
                    // Example: a run at 2..4 seen from x1 = 5 gives 5 - 1 - 1 = 3, the same middle
                    // cell.
                    if (match_counter > 2 && match.value < GameParameters.SETTING_LAST_DENSITY) {
                        SetOriginalUpgradeMark(ref match);
                        if (match.original_pos == false) {
                            match.match_upgrade_tiles.Add(new Match.pos_index(x1-(match_counter/2) - 1, y));
                        }
                        starting_matches.Add(match);
                    }

                    // The differing tile starts the next candidate run.
                    match = new Match();
                    match.value = second_tile_value;
                    match.match_tiles.Add(new Match.pos_index(x1, y));
                    match_counter = 1;
                    
                }

            }//n for x1

        }//end for matches y axis

        //rows matches
        for (int x = 0 ; x < board_tiles_x ; x ++) {

            match = new Match();

            int y = 0;
            for (; y < board_tiles_y ; y++) { //will find alone tile or match first tile
                if (tiles[x,y] != null) {
                        break;
                }
            }
            if (y > board_tiles_y - 3) { //min for 3 consecutive
                continue; //impossible to have a match in this column, go to next one
            } else { //at least 3 tiles can be in a match yet
                match.value = tiles[x,y].GetComponent<Tile>().tile_value; //whole match is initialize by this tile and added
                match.match_tiles.Add(new Match.pos_index(x, y));
            }

            int match_counter = 1;
            bool skip_flag = false;
            
            for (int y1 = y+1 ; y1 < board_tiles_y;y1 ++) {

                if (tiles[x,y1] == null) {
                    skip_flag = true;
                    continue;
                }
                
                if (skip_flag == true) {
                    skip_flag = false;
                    match = new Match();
                    match.value = tiles[x,y1].GetComponent<Tile>().tile_value;
                    match.match_tiles.Add(new Match.pos_index(x, y1));
                    match_counter = 1;
                    continue;
                }

                second_tile_value = tiles[x,y1].GetComponent<Tile>().tile_value;

                if (match.value == second_tile_value) {
                    match.match_tiles.Add(new Match.pos_index(x, y1));
                    match_counter++;


                    // Vertical version of the edge-or-gap emit. Example: a run at y = 0..2
                    // reaching a null at y = 3 gives an upgrade row of 2 - 1 = 1.
                    if (match_counter > 2 && match.value < GameParameters.SETTING_LAST_DENSITY &&
                        (y1 == board_tiles_y - 1 || tiles[x,y1 + 1] == null) ) {
                        SetOriginalUpgradeMark(ref match);
                        if (match.original_pos == false) {
                            match.match_upgrade_tiles.Add(new Match.pos_index(x, y1 - (match_counter/2)));
                        }
                        starting_matches.Add(match);
                    }

                } else {
                    if (match_counter > 2 && match.value < GameParameters.SETTING_LAST_DENSITY) {
                        SetOriginalUpgradeMark(ref match);
                        if (match.original_pos == false) {
                            match.match_upgrade_tiles.Add(new Match.pos_index(x, y1-(match_counter/2) - 1));
                        }

                        starting_matches.Add(match);
                    }

                    match = new Match();
                    match.value = second_tile_value;
                    match.match_tiles.Add(new Match.pos_index(x, y1));
                    match_counter = 1;
                    
                }


            }//end for

        }//end for matches x axis

        //merging same value Matches, sorting list by order of connection to;  one LIST, not nested
        Debug.Log("Merging Matches");

        // Repeatedly takes the first match and absorbs every later match of the same value that
        // shares a cell with it. The result is moved to all_matches. This turns crossing row and
        // column runs into one L, T or cross shape that pops as a whole.
        while (starting_matches.Count > 0) { //until all starting_matches are put into all_matches list, do:

            if (starting_matches.Count == 1) { 
                all_matches.Add(starting_matches[0]);
                starting_matches.RemoveAt(0);
                break;
            } else {

                bool merge_flag;

                do {
                    merge_flag = false;

                    // Walks k downward so that RemoveAt(k) shifts only entries already visited.
                    // The do-while repeats the pass because a merge can make the grown shape touch
                    // a match skipped earlier.
                    for (int k = starting_matches.Count - 1 ; k > 0  ; k--) {
                    
                        if (starting_matches[k].value == starting_matches[0].value) { //check if k and 0 first connected                    

                            foreach (Match.pos_index first_tile in starting_matches[0].match_tiles) {   
                                foreach (Match.pos_index second_tile in starting_matches[k].match_tiles) {
                                    if (first_tile.x == second_tile.x && first_tile.y == second_tile.y) {                                                      
                                        // Must run before the Union, while match k still has its
                                        // own tiles and upgrade flags to compare with match 0.
                                        UpdateUpgradeTiles(ref starting_matches,k); //left to updates upgrade tiles in list, if match_k are notoriginal
                                        
                                        //add k to 0 and remove k from starting list 
                                        starting_matches[0].match_tiles = starting_matches[0].match_tiles.Union(starting_matches[k].match_tiles).ToList();
                                        starting_matches.RemoveAt(k);

                                        merge_flag = true;  
                                        break;
                                    }
                                }   

                                if (merge_flag == true) {
                                    break;
                                }
                            }

                        }//end if

                    }//end for

                } while (merge_flag == true);

                all_matches.Add(starting_matches[0]);
                starting_matches.RemoveAt(0);
            }

        }//end while merging
        // Every match must leave this step with exactly one upgrade cell, because PopTiles reads
        // match_upgrade_tiles[0].
        DetermineUpgradePos(ref all_matches);

        if (GameParameters.SETTING_GAME_MODE == 2) {
            if (has_endless_match() == true) {
                Debug.Log("FindAllMatches found ENDLESS MATCH");
                // The endless match gets no upgrade cell, so in mode 2 PopTiles only removes those
                // tiles. Its tile count still feeds the largest-match score.
                match = new Match();
                match.value = GameParameters.SETTING_LAST_DENSITY;
                for (int temp = 1 ; temp < board_tiles_x - 1 ; temp++) {
                    match.match_tiles.Add(new Match.pos_index(temp, 0)); //row 0 is endless match , starts from 1 , ends before last
                }
                all_matches.Add(match);
            } else {
                Debug.Log("FindAllMatches found NO ENDLESS MATCH");
            }
        }

        Debug.Log("Exit FindAllMatches");
    }

    /// <summary>
    /// When a swap is recorded and one of the swapped cells lies in the match, the upgrade goes to
    /// that cell and original_pos is set. Otherwise the match is left unchanged for midpoint
    /// placement.
    /// </summary>
    void SetOriginalUpgradeMark(ref Match tested_match) {

        if (swapped_tiles_indexes.Count == 2) {

            bool first_original = false ;
            bool second_original = false;
        
            //if swap tiles are in the tested match
            foreach (Match.pos_index tile in tested_match.match_tiles) {
                
                if (tile.x == swapped_tiles_indexes[0].x && tile.y == swapped_tiles_indexes[0].y) {
                    first_original = true;
                } else if (tile.x == swapped_tiles_indexes[1].x && tile.y == swapped_tiles_indexes[1].y) {
                    second_original = true;
                }

            }

            // Both swapped cells can only share a match during a cascade, after upgrades have
            // changed their values. The cell that has received more upgrades this turn wins. On a
            // tie ERROR_ALL runs and no cell is added.
            if (first_original && second_original) {
                if (swapped_tile_upgraded[0] > swapped_tile_upgraded[1]) {
                    tested_match.original_pos = true;
                    tested_match.match_upgrade_tiles.Add(new Match.pos_index(swapped_tiles_indexes[0].x, swapped_tiles_indexes[0].y));
                    return;
                } else if (swapped_tile_upgraded[1] >  swapped_tile_upgraded[0]) {
                    tested_match.original_pos = true;
                    tested_match.match_upgrade_tiles.Add(new Match.pos_index(swapped_tiles_indexes[1].x, swapped_tiles_indexes[1].y));
                    return;
                } else {
                    ERROR_ALL();
                    return;
                }

            } else if (first_original) {
                tested_match.original_pos = true;
                tested_match.match_upgrade_tiles.Add(new Match.pos_index(swapped_tiles_indexes[0].x, swapped_tiles_indexes[0].y));
                return;
            } else if (second_original) {
                tested_match.original_pos = true;
                tested_match.match_upgrade_tiles.Add(new Match.pos_index(swapped_tiles_indexes[1].x, swapped_tiles_indexes[1].y));
                return;
            }


        }
    }

    /// <summary>
    /// Chooses the upgrade cell for match 0 before match k is merged into it. A swapped-cell choice
    /// always wins; otherwise the upgrade goes to the cells the two runs share. Example: a row run
    /// (2..4, 3) and a column run (3, 1..3) share (3, 3), which becomes the only candidate.
    /// </summary>
    void UpdateUpgradeTiles(ref List<Match> starting_matches, int tested_index) {
        
        //if 0 is original , no change
        if (starting_matches[0].original_pos == true) {
            return;
        }

        //0 NOT original , and k is original , update to k pos , end
        if (starting_matches[tested_index].original_pos == true) {
            starting_matches[0].original_pos = true;
            // Match 0 takes k's candidate list itself. k is removed right after, so the list
            // belongs only to match 0.
            starting_matches[0].match_upgrade_tiles = starting_matches[tested_index].match_upgrade_tiles;
            return;
        }

        //if match_tiles together , remove from all match's other tiles and leave only the shared ones
        foreach (Match.pos_index first_tile in starting_matches[0].match_tiles) {   
            foreach (Match.pos_index second_tile in starting_matches[tested_index].match_tiles) {
                if (first_tile.x == second_tile.x && first_tile.y == second_tile.y) { //together , update to shared tile
                    if (starting_matches[0].was_merged == false) {
                        // Only the first intersection clears the midpoint candidates. Later merges
                        // add their shared cells to the same list, and DetermineUpgradePos picks
                        // one.
                        starting_matches[0].match_upgrade_tiles = new List<Match.pos_index>(); //so not for every 3 in 4 I create new list
                        starting_matches[0].was_merged = true;
                    }
                    starting_matches[0].match_upgrade_tiles.Add(first_tile);
                } 
            }//end for
        }//end for

    }//end function UpdateUpgradeTiles

    /// <summary>
    /// Reduces every match with zero or several candidates to one: keep the candidates in the
    /// lowest row, then take the middle one, index (Count - 1) / 2. Example: (3,2), (4,2), (3,5)
    /// keeps (3,2) and (4,2) and picks index 0, which is (3,2).
    /// </summary>
    void DetermineUpgradePos(ref List<Match> all_matches) {

        for (int match_u = 0 ; match_u < all_matches.Count ; match_u++) {
            if (all_matches[match_u].match_upgrade_tiles.Count != 1) {
               
                // Starts above any visible row index, so the first candidate always lowers it.
                int smallest_y = GameParameters.SETTING_BOARD_TILES;
                List<Match.pos_index> y_smallest_points = new List<Match.pos_index>();
                
                //find smallest y in points
                for (int i = 0; i < all_matches[match_u].match_upgrade_tiles.Count ; i++) {
                    if (all_matches[match_u].match_upgrade_tiles[i].y < smallest_y) {
                        smallest_y = all_matches[match_u].match_upgrade_tiles[i].y;
                    }
                }                      

                //select points with smallest y
                for (int i = 0; i < all_matches[match_u].match_upgrade_tiles.Count ; i++) {
                    if (all_matches[match_u].match_upgrade_tiles[i].y == smallest_y) {
                        y_smallest_points.Add(all_matches[match_u].match_upgrade_tiles[i]);
                    }
                }    

                // Every kept point has the same y, so this sort key is the same for all and the
                // order of candidates is not changed by y.
                y_smallest_points.Sort((Match.pos_index x , Match.pos_index y) => x.y.CompareTo(y.y));
                Debug.Log("sorted list : ");
                foreach (Match.pos_index temp in y_smallest_points) {
                    Debug.Log("X is " + temp.x);
                }

                all_matches[match_u].match_upgrade_tiles = new List<Match.pos_index>();
                all_matches[match_u].match_upgrade_tiles.Add(y_smallest_points[(y_smallest_points.Count - 1) / 2]);
            }
        }

    }//end function

    //boolean function - look for all matches, and return true/false according to existing matches at next move.
    bool AreNoMatchesNextTurn() {

        GameObject temp = null;
        for (int x = 0 ; x < board_tiles_x ; x ++) {
            for (int y = 0 ; y < board_tiles_y ; y ++) {

                // temp keeps the original tile, so every trial swap below can be undone exactly,
                // whether or not a run is found.
                temp = tiles[x,y];

                //try all 4 directions swap for each tile
                if (x > 0 && tiles[x,y].GetComponent<Tile>().tile_value != tiles[x-1,y].GetComponent<Tile>().tile_value) {
                    // Trial swap with the left neighbour. The four lines around the check put each
                    // tile back in its own cell before returning, so the board is never left
                    // altered.
                    tiles[x,y] = tiles[x-1,y];
                    tiles[x-1,y] = temp;
                    bool matches_exist = is_matches_on_board(false);
                    tiles[x-1,y] = tiles[x,y];
                    tiles[x,y] = temp;
                    if (matches_exist) { 
                        return false;
                    }
                }

                if (x < board_tiles_x - 1 && tiles[x,y].GetComponent<Tile>().tile_value != tiles[x+1,y].GetComponent<Tile>().tile_value) {
                    tiles[x,y] = tiles[x+1,y];
                    tiles[x+1,y] = temp;
                    bool matches_exist = is_matches_on_board(false);
                    tiles[x+1,y] = tiles[x,y];
                    tiles[x,y] = temp;
                    if (matches_exist) { 
                        return false;
                    }
                }

                if (y > 0 && tiles[x,y].GetComponent<Tile>().tile_value != tiles[x,y-1].GetComponent<Tile>().tile_value) {
                    tiles[x,y] = tiles[x,y-1];
                    tiles[x,y-1] = temp;
                    bool matches_exist = is_matches_on_board(false);
                    tiles[x,y-1] = tiles[x,y];
                    tiles[x,y] = temp;
                    if (matches_exist) { 
                        return false;
                    }
                }

                if (y < board_tiles_y - 1 && tiles[x,y].GetComponent<Tile>().tile_value != tiles[x,y+1].GetComponent<Tile>().tile_value) {
                    tiles[x,y] = tiles[x,y+1];
                    tiles[x,y+1] = temp;
                    bool matches_exist = is_matches_on_board(false);
                    tiles[x,y+1] = tiles[x,y];
                    tiles[x,y] = temp;
                    if (matches_exist) { 
                        return false;
                    }
                }
                
            }
        }//end for

        return true;

    }

    /// <summary>
    /// Draws one red marker per column in the first hidden row, the preview row that stays visible
    /// in mode 1.
    /// </summary>
    void RedLineForPredicted() {

        for (int x = 0 ; x < board_tiles_x ; x++) {
            GameObject red_line = Instantiate(instant_red_line);
            red_line.transform.SetParent(transform, false);
            red_line.transform.localPosition = new Vector3(start_offset_X + tile_size * x, start_offset_Y + tile_size * board_tiles_y, 0);
            red_line.GetComponent<RectTransform>().localScale = new Vector3((float)tile_size/GameParameters.TILE_SIZE, (float)tile_size/GameParameters.TILE_SIZE, 1); 
        }

    }

    //+Max density count, automatically
    void SetLeftPaneLastDensityEndless() {

        if (GameParameters.SETTING_LAST_DENSITY < 8) {
            GameObject.Find ("ArrowDown8").SetActive(false);
            GameObject.Find ("TileUI8").SetActive(false);
        }
         if (GameParameters.SETTING_LAST_DENSITY < 7) {
            GameObject.Find ("ArrowDown7").SetActive(false);
            GameObject.Find ("TileUI7").SetActive(false);
        }
         if (GameParameters.SETTING_LAST_DENSITY < 6) {
            GameObject.Find ("ArrowDown6").SetActive(false);
            GameObject.Find ("TileUI6").SetActive(false);
        }

        GameObject i_8 = GameObject.Find("Infinity8");
        GameObject i_7 = GameObject.Find("Infinity7");
        GameObject i_6 = GameObject.Find("Infinity6");
        GameObject i_5 = GameObject.Find("Infinity5");

        // All four markers are hidden first so that at most one is shown. Outside mode 2 none are
        // shown.
        i_8.SetActive(false);
        i_7.SetActive(false);
        i_6.SetActive(false);
        i_5.SetActive(false);

        if (GameParameters.SETTING_GAME_MODE == 2) {
            if (GameParameters.SETTING_LAST_DENSITY == 8) {
                i_8.SetActive(true);
            }
            if (GameParameters.SETTING_LAST_DENSITY == 7) {
                i_7.SetActive(true);
            }
            if (GameParameters.SETTING_LAST_DENSITY == 6) {
                i_6.SetActive(true);
            }
            if (GameParameters.SETTING_LAST_DENSITY == 5) {
                i_5.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Only the newest square is kept in red_square, so each on call must be followed by an off
    /// call before the next on. OnPointerDown always does this in that order.
    /// </summary>
    void RedSquare(bool turn_on, int x, int y) {
        if (turn_on == true) {
            red_square = Instantiate(instant_red_square);
            red_square.transform.SetParent(transform, false);
            red_square.transform.localPosition = new Vector3(start_offset_X + tile_size * x, start_offset_Y + tile_size * y, 0);
            red_square.GetComponent<RectTransform>().localScale = new Vector3((float)tile_size/GameParameters.TILE_SIZE, (float)tile_size/GameParameters.TILE_SIZE, 1); 
        } else {
            
            Destroy(red_square);
        }

    }

    //generate -1, 0 or +1 text at the moves counter
    void VisualizeMovesCounter(int change) {
        float duration = 0.4f;
        switch (change)
        {
            case -1:
                minus_one_text = Instantiate(instant_minus_one_text);
                minus_one_text.SetActive(true);
                minus_one_text.transform.SetParent(moveCounterImage.transform, false);
                StartCoroutine(moveUpDown(minus_one_text.transform, -1, duration));
                Destroy(minus_one_text, duration);
                break;
            case 0:
                zero_text = Instantiate(instant_zero_text);
                zero_text.SetActive(true);
                zero_text.transform.SetParent(moveCounterImage.transform, false);
                StartCoroutine(moveUpDown(zero_text.transform, 0, duration));
                Destroy(zero_text, duration);
                 break;
            case 1:
                plus_one_text = Instantiate(instant_plus_one_text);
                plus_one_text.SetActive(true);
                plus_one_text.transform.SetParent(moveCounterImage.transform, false);
                StartCoroutine(moveUpDown(plus_one_text.transform, 1, duration));
                Destroy(plus_one_text, duration);
                break;
        }
        
    }

    /// <summary>
    /// Plays a shrinking fusion effect over every matched cell and waits WAIT_BEFORE_POP. It then
    /// destroys the matched tiles, nulls their slots and places one tile of value + 1 at each
    /// match's upgrade cell. The upgrade cell is one of the match's own cells, so its slot is
    /// already null when CreateTile fills it.
    /// </summary>
    IEnumerator PopTiles(List<Match> all_matches) {
        
        Debug.Log("Enter PopTiles");

        //make fuse animation on all tiles in matches
        foreach (Match match in all_matches) {

            foreach (Match.pos_index tile_loc in match.match_tiles) {
               
                // The fusion field is overwritten each pass. Each clone is removed by its own
                // timed Destroy, 0.05 seconds after its shrink ends.
                fusion = Instantiate(instant_fusion);
                fusion.transform.SetParent(transform, false);
                fusion.transform.localPosition = new Vector3(start_offset_X + tile_size * tile_loc.x, start_offset_Y + tile_size * tile_loc.y, 0);
                fusion.GetComponent<RectTransform>().localScale = new Vector3((float)tile_size/GameParameters.TILE_SIZE, (float)tile_size/GameParameters.TILE_SIZE, 1); 
    
            //animate scaling to 0 in WAIT_BEFORE_POP seconds
                StartCoroutine(scaleOverTime(fusion.transform, new Vector3(0,0,0), GameParameters.WAIT_BEFORE_POP));
                Destroy(fusion, GameParameters.WAIT_BEFORE_POP + 0.05f);
            }
            
        }
        SFXManager.instance.PlaySFX(Clip.Fuse);
        yield return new WaitForSeconds(GameParameters.WAIT_BEFORE_POP);

        //delete all tiles that are in matches
        foreach (Match match in all_matches) {

            foreach (Match.pos_index tile_loc in match.match_tiles) {
                Destroy(tiles[tile_loc.x, tile_loc.y]);
                tiles[tile_loc.x, tile_loc.y] = null;
            }

            // Only the mode 2 endless match has no upgrade cell. Every other match reaches
            // CreateTile with exactly one cell set by DetermineUpgradePos.
            if (GameParameters.SETTING_GAME_MODE == 2 && match.match_upgrade_tiles.Count == 0) { //no need to create new tile, no transform , no Fall processing
                
            }
            else {
                CreateTile(match.match_upgrade_tiles[0].x, match.match_upgrade_tiles[0].y, match.value + 1, true);
                // Counts upgrades that land on a swapped cell. SetOriginalUpgradeMark uses these
                // counts to break ties in later cascades of the same turn.
                if (swapped_tiles_indexes.Count == 2) {
                    if (match.match_upgrade_tiles[0].x == swapped_tiles_indexes[0].x && match.match_upgrade_tiles[0].y == swapped_tiles_indexes[0].y) {
                        swapped_tile_upgraded[0]++;
                    } else if (match.match_upgrade_tiles[0].x == swapped_tiles_indexes[1].x && match.match_upgrade_tiles[0].y == swapped_tiles_indexes[1].y) {
                        swapped_tile_upgraded[1]++;
                    }
                }
            }
            
        }

        Debug.Log("Exit PopTiles");

    }//end popTiles

    /// <summary>
    /// Ends a forced no-move swap. It polls the two swapped tiles every `seconds` until both
    /// animators are back in Idle, snaps their transforms to their new cells and releases the lock.
    /// The array was already swapped, so previous and chosen are the tiles now in those cells.
    /// </summary>
    public IEnumerator wait_anim_end_only (float seconds) {

        bool chosen_tile_idle, previous_tile_idle;

        Tile previous = tiles[previousSelected_x,previousSelected_y].GetComponent<Tile>();
        Tile chosen = tiles[index_x,index_y].GetComponent<Tile>();

        do {
            yield return new WaitForSeconds(seconds);
            previous_tile_idle = previous.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
            chosen_tile_idle = chosen.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
        } while(previous_tile_idle == false || chosen_tile_idle == false);

        //swap stays, so set the swapped tiles to their places
        previous.transform.localPosition = new Vector3(start_offset_X + tile_size * previousSelected_x, start_offset_Y + tile_size * previousSelected_y, 0);
        chosen.transform.localPosition = new Vector3(start_offset_X + tile_size * index_x, start_offset_Y + tile_size * index_y, 0);

        IsAnimatingLock = false;
           
    }

    /// <summary>
    /// Ends a swap that formed no run. After the first animation it plays the same animation pair
    /// and array swap again, which puts each tile back in its original cell. It waits for Idle once
    /// more before releasing the lock. previous and chosen were captured before the second swap, so
    /// they still watch the same two tile objects.
    /// </summary>
    public IEnumerator wait_anim_end_then_swap_back (float seconds) {

        bool chosen_tile_idle, previous_tile_idle;

        Tile previous = tiles[previousSelected_x,previousSelected_y].GetComponent<Tile>();
        Tile chosen = tiles[index_x,index_y].GetComponent<Tile>();

        do {
            yield return new WaitForSeconds(seconds);
            previous_tile_idle = previous.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
            chosen_tile_idle = chosen.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
        } while(previous_tile_idle == false || chosen_tile_idle == false);

        swap_animation();
        swap_in_tiles_array();

        do {
            yield return new WaitForSeconds(seconds);
            previous_tile_idle = previous.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
            chosen_tile_idle = chosen.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
        } while(previous_tile_idle == false || chosen_tile_idle == false);

        IsAnimatingLock = false;
           
    }

    /// <summary>
    /// Ends a swap that formed a run. After the swap animation it runs the whole pop-and-fall
    /// cascade to completion, then recomputes whether any move is left and tells the GUI. Only then
    /// is input unlocked.
    /// </summary>
    public IEnumerator wait_anim_end_then_fall (float seconds) {

        bool chosen_tile_idle, previous_tile_idle;

        Tile previous = tiles[previousSelected_x,previousSelected_y].GetComponent<Tile>();
        Tile chosen = tiles[index_x,index_y].GetComponent<Tile>();

        Debug.Log("Enter wait_anim_end_then_fall");

        do {
            yield return new WaitForSeconds(seconds);
            previous_tile_idle = previous.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
            chosen_tile_idle = chosen.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle");
        } while(previous_tile_idle == false || chosen_tile_idle == false);

        Debug.Log("swap wait over");

        yield return StartCoroutine(FallingProcess());

        no_matches_flag = AreNoMatchesNextTurn();
        if (no_matches_flag) {
            GUIManager.instance.SetNoMoves(true);
        } else {
            GUIManager.instance.SetNoMoves(false);
        }


        IsAnimatingLock = false;

        Debug.Log("Exit wait_anim_end_then_fall, lock released");
        
        yield return null;
    }

    /// <summary>
    /// Blocks until every tile in both halves is in the Idle state and reads fall_loops of zero.
    /// The board is checked at once and then every `seconds`. The scan stops at the first busy
    /// tile, and empty cells are skipped.
    /// </summary>
    public IEnumerator wait_all_anim_end(float seconds) {


        bool is_idle = false;
        Debug.Log("Enter wait_all_anim_end" + Time.time);
        do {
            
            for (int x = 0 ; x < board_tiles_x ; x++) {
                for (int y = 0 ; y < board_tiles_y*2 ; y++ ) {

                    if (tiles[x,y] == null) {
                        continue; //empty board place
                    }

                    Tile tile = tiles[x,y].GetComponent<Tile>();

                    if (tile.animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Idle")
                        && tile.animator.GetInteger("fall_loops") == 0) {
                       is_idle = true;
                    } else {
                        is_idle = false;
                    }

                    if (is_idle == false) {
                        break;
                    }
                }

                if (is_idle == false) {
                    break;
                }
            }// end for first
            
            if (is_idle == true) {
                break;
            }

            yield return new WaitForSeconds(seconds);
            

        } while (is_idle == false); //means only exist from first for loops

        Debug.Log("Exit wait_all_anim_end");
        yield return null;    
    }

    /// <summary>
    /// Resolves one turn. Each pass finds and pops all matches. When no run is left right after the
    /// pop, it clears the swap record, drops the tiles with Fall and checks again. Runs formed by
    /// the new upgraded tiles cause another pop without a fall. The loop ends when a fall leaves no
    /// run. Afterwards the turn is scored by the largest match seen.
    /// </summary>
    public IEnumerator FallingProcess() {


        Debug.Log("Enter FallingProcess");

       bool exturn_passed = false;

       // Size of the largest match this turn, counted in tiles after merging, so an L of five
       // counts as 5. It starts at 3 because every turn pops at least one run of three.
       int largest_match = 3;
        
        while(true) {

            List<Match> all_matches = new List<Match>();
            FindAllMatches(all_matches);

            int temp_largest = 3;
            foreach (Match match in all_matches) {
                if (match.match_tiles.Count > temp_largest) {
                    temp_largest = match.match_tiles.Count;
                }
            }
            // Lights are only turned on here, never off, until the turn ends. The 5-match sound
            // plays at most once per turn, even if an even larger match follows.
            if (temp_largest > largest_match) {
                largest_match = temp_largest;
                if (largest_match == 4) {
                    BoardManager.instance.match_4_lights.SetActive(true);
                }
                else if (exturn_passed == false) {
                    BoardManager.instance.match_4_lights.SetActive(true);
                    BoardManager.instance.match_5_lights.SetActive(true);
                    SFXManager.instance.PlaySFX(Clip.Exturn);
                    exturn_passed = true;
                }
            }

            yield return StartCoroutine(PopTiles(all_matches));

            yield return new WaitForSeconds(GameParameters.WAIT_AFTER_POP);

            if (is_matches_on_board(true) == false) {
                // From the first fall on, upgrades are placed at midpoints or intersections
                // instead of on the swapped cells.
                swapped_tiles_indexes = new List<Match.pos_index>();
                yield return StartCoroutine(Fall());

                if (is_matches_on_board(true) == false) {
                    break;
                }
            }
        }
        
        // One point per turn. A largest match above 4 gives a move back, a plain 3 costs one and a
        // 4 is free. Example: the mode 2 endless row on 8 columns pops 6 tiles, so it gains a
        // move.
        GUIManager.instance.Score++;
        Debug.Log("Largest Match is " + largest_match);
        if (largest_match > 4) {
            GUIManager.instance.MoveCounter++;
            VisualizeMovesCounter(1);
        } else if (largest_match == 3) {
            GUIManager.instance.MoveCounter--;
            VisualizeMovesCounter(-1);
        } else {
            VisualizeMovesCounter(0);
        }

        BoardManager.instance.match_4_lights.SetActive(false);
        BoardManager.instance.match_5_lights.SetActive(false);

        Debug.Log("Exit FallingProcess");
        yield return null;
    }//end FallProcess

    /// <summary>
    /// Drops tiles into the gaps left by PopTiles. It computes each tile's drop in cells, starts
    /// the fall animations and waits for them. It then compacts each column in the array, creates
    /// refills at the top of the hidden half and snaps every tile to its cell position.
    /// </summary>
    public IEnumerator Fall() {

        //create a fall matrix, representing the fall needed for each tile to be in to it's place
        int[,] fall_matrix = new int[board_tiles_x, board_tiles_y + 1]; //also existing top tile falling, but not upper tiles
        Debug.Log("Enter Fall");

        for (int x = 0 ; x < board_tiles_x ; x++ ) {

            int fall_counter = 0;

            for (int y = 0 ; y < board_tiles_y ; y++) {

                if (tiles[x,y] == null) {
                    fall_counter++;
                    // Each tile's entry is the number of empty cells below it. Example, bottom to
                    // top: tile, empty, tile, empty, tile gives 0, 0, 1, 0, 2, with 2 in the top
                    // entry.
                    fall_matrix[x,y] = 0; //animation of fall is by (fall_loops x from end to start)*(time for fall 1 tile)
                } else { //existing tile, fall is determined
                    fall_matrix[x,y] = fall_counter;
                }

            }

            fall_matrix[x,board_tiles_y] = fall_counter; //fall matrix for upper existing tile, fall counter will be exactly the upper tiles to create
        
        }//out of while loop, matrix created
        
        
        //start animation of tiles, animate bottom up
        for (int x = 0 ; x < board_tiles_x ; x++) {

            // Row 0 has nothing below it, so its drop is always 0 and it is skipped.
            for (int y = 1 ; y < board_tiles_y ; y++) { //y starts from 1 because of special logic regarding bottom tile

                if (fall_matrix[x,y] != 0) {
                    tiles[x,y].GetComponent<Tile>().animator.SetInteger("fall_loops", fall_matrix[x,y]);
                }
                
            }

            //the top existing tile is set to fall as well
            //second half of board, after fall , all animated tiles create from alpha 0 to 1, after fall is set.
            for (int y = board_tiles_y ; y < board_tiles_y*2 ; y++) {

                if (GameParameters.SETTING_GAME_MODE == 1) {
                    // The lowest hidden tiles, as many as there are gaps, will land in visible
                    // rows and are made visible. Mode 1 shows one more, which becomes the new
                    // preview row. Example: 2 gaps on an 8-row board shows rows 8 and 9, plus row
                    // 10 in mode 1.
                    if (y < board_tiles_y + fall_matrix[x,board_tiles_y] + 1) { //so fallen existing tile , and upper 1 will be seen
                        tiles[x,y].GetComponent<CanvasRenderer>().SetAlpha(1);
                    }
                } else {
                    if (y < board_tiles_y + fall_matrix[x,board_tiles_y]) { //so fallen existing tile will be seen
                        tiles[x,y].GetComponent<CanvasRenderer>().SetAlpha(1);
                    }
                }

                // Every hidden tile in the column falls by the full gap count, keeping the hidden
                // stack together.
                if (fall_matrix[x,board_tiles_y] != 0) {
                    tiles[x,y].GetComponent<Tile>().animator.SetInteger("fall_loops", fall_matrix[x,board_tiles_y]);
                }

            }

        }//end for
       
       //animation will animate if not 0, otherwise stay same , wait til all animations end, and then make array fixes:
        yield return StartCoroutine(wait_all_anim_end(GameParameters.WAIT_ANIM_END_SAMPLE_TIME));  

        //fix tiles list to have falling tiles and for secon half new tiles positions
        for (int x = 0 ; x < board_tiles_x ; x++) {

            int fall_counter = 0;

            for (int y = 0 ; y < board_tiles_y*2 ; y++) {

                if (tiles[x,y] == null) {
                    fall_counter++;
                } else { //we need to change tile position to x,y-fall_counter;
                    // The slot the tile came from is not cleared. Every slot at or above the new
                    // column top is overwritten, either by a later tile moving down or by a refill
                    // below.
                    tiles[x,y-fall_counter] = tiles[x,y];
                }

            }//end for
           
            // fall_counter now equals the visible gaps, because the hidden half has no empty
            // cells. That many refills are created in the topmost slots.
            for (int y = (board_tiles_y*2) - fall_counter ; y < (board_tiles_y*2) ; y++) {
                CreateDefaultUpperTile(x,y);
            }
        
        }//end for

        //reset position of every object and values to likely initial one:
        for (int x = 0 ; x < board_tiles_x ; x++) {

            for (int y = 0 ; y < board_tiles_y*2 ; y++) {
                // The fall animations moved the transforms, so every tile, including refills, is
                // put back on its cell position to match the compacted array.
                tiles[x,y].GetComponent<Tile>().transform.localPosition = new Vector3(start_offset_X + tile_size * x, start_offset_Y + tile_size * y, 0);
            }

        }
       

        Debug.Log("Exit Fall");
    }//end Fall()

    /// <summary>
    /// Shrinks an effect toward toScale and shifts it half a tile up and right, so it collapses
    /// onto the tile centre from its lower-left anchor. Vector3.Lerp clamps the factor at 1 when
    /// the last frame runs past duration.
    /// </summary>
    IEnumerator scaleOverTime(Transform objectToScale, Vector3 toScale, float duration) {
        
        float time_counter = 0 ;
        Vector3 startScaleSize = objectToScale.localScale;
        Vector3 startLocation = objectToScale.localPosition;
        while(time_counter < duration){ 
           
            time_counter += Time.deltaTime;

                objectToScale.localScale = Vector3.Lerp(startScaleSize, toScale, time_counter/duration);
                // tile_size is even, so tile_size/2 is an exact integer shift.
                objectToScale.localPosition = Vector3.Lerp(startLocation, new Vector3(startLocation.x + tile_size/2, startLocation.y + tile_size/2,0), time_counter/duration);

            yield return null;
        }
    }

    /// <summary>
    /// Slides the counter text 50 units up or down, or 30 units right for direction 0, over the
    /// duration. The obj checks stop movement once the text's timed Destroy has removed it.
    /// </summary>
    IEnumerator moveUpDown(Transform obj, int direction, float duration) {

        float time_counter = 0;
        Vector3 startLocation = obj.localPosition;

        while(time_counter < duration) { 

            time_counter += Time.deltaTime;

            if (direction != 0) {
                if (obj) {
                    obj.localPosition = Vector3.Lerp(startLocation, new Vector3(startLocation.x, startLocation.y + 50*direction, 0), time_counter/duration);
                }
                yield return null;
            } else {
                if (obj) {
                    obj.localPosition = Vector3.Lerp(startLocation, new Vector3(startLocation.x + 30, startLocation.y, 0), time_counter/duration);
                }   
                yield return null;
            }
            
        }

        yield return null; 
    }
 

    /// <summary>
    /// Logs the fall matrix one row per line, top entry first, so the output reads like the board.
    /// </summary>
    public void Debug_fallMatrix(int[,] fallM) {
        Debug.Log("Debug_fallMatrix :");
        for (int i = board_tiles_y; i > -1 ; i--) {
            string line = "";
            for (int j = 0 ; j < board_tiles_x ; j++) {
                line += fallM[j,i].ToString();
                line += "!";
            }

            Debug.Log(line);
        }

    }

     /// <summary>
     /// Logs every tile value of both halves one row per line, top hidden row first, with values
     /// separated by "|".
     /// </summary>
     public void Debug_TilesValue() {
        Debug.Log("Debug_TilesValue :");
        for (int i = (board_tiles_y*2) - 1 ; i > -1 ; i--) {
            string line = "";
            for (int j = 0 ; j < board_tiles_x ; j++) {
                line += tiles[j,i].GetComponent<Tile>().tile_value.ToString();
                line += "|";
            }

            Debug.Log(line);
        }

    }
    /// <summary>
    /// Logs each match's value, cells and upgrade cells.
    /// </summary>
    public void Debug_FindAllMatches(List<Match> all_matches) {

        foreach (Match match in all_matches) {
            
            Debug.Log("Match value : " + match.value);
            foreach (Match.pos_index tile_loc in match.match_tiles) {
                Debug.Log("position : " + tile_loc.x + " , " + tile_loc.y);
            }

            foreach (Match.pos_index check_upgrade_loc in match.match_upgrade_tiles) {
                Debug.Log("Upgrade position : " + check_upgrade_loc.x + " , " + check_upgrade_loc.y);
            }
        }
    }

    /// <summary>
    /// Covers every visible cell with a red square. The squares are not stored, so nothing here
    /// removes them.
    /// </summary>
    public void ERROR_ALL() {


        for (int x = 0 ; x < board_tiles_x ; x++) {
            for (int y = 0 ; y < board_tiles_y ; y++) {
 
                GameObject red_square1 = Instantiate(instant_red_square);
                red_square1.transform.SetParent(transform, false);
                red_square1.transform.localPosition = new Vector3(start_offset_X + tile_size * x, start_offset_Y + tile_size * y, 0);
                red_square1.GetComponent<RectTransform>().localScale = new Vector3((float)tile_size/GameParameters.TILE_SIZE, (float)tile_size/GameParameters.TILE_SIZE, 1); 
            }
        }

    }


    
    // Update is called once per frame
    void Update()
    {
        // No per-frame work: the board reacts to pointer events and coroutines only.
        return;
    }
}
