  /*
   * Shows the bait button when the player faces water. After the scene reports the player spawn,
   * every move end and direction change looks up the tile in front. River, lake and sea tiles show
   * the panel, and any other tile hides it along with FishingPanel. Pressing the bait button
   * dispatches EVENT_FISHING_START.
   */
  using UnityEngine.UI;
  using BaseGame;
  using BaseUI;
  using Service;
  using Game.GameBundle.DataModel.Player;
  using Game.GameBundle.DataModel.Unit;
  using Game.GameBundle.Map;
  using Game.GameBundle.Scene;

  namespace Game.CasualBundle.UI.Fishing {
      public class FishingStartPanel : BaseUIPanel {
          #region FishingStartPanel Event
          public const int EVENT_FISHING_START = 11;
          #endregion
          #region PrivateVariables
          private Player mPlayer;
          private MapScene mMapScene;
          #endregion

          #region UI Parameters
          [UIPath("BaitButton")]
          private Button mBaitButton;
          #endregion
          public FishingStartPanel() { }

          public override void Init(object[] arguments) {
              mBaitButton.onClick.AddListener(() => {
                  Dispatch(EVENT_FISHING_START);
              });

              mMapScene = this.GetScene<MapScene>();
              mMapScene.AddListener(MapScene.Events.EVENT_SPAWN_PLAYER, OnPlayerSpawn);
          }

          private void OnPlayerSpawn(int evt, object[] arguments) {
              mPlayer = arguments[0] as Player;
              mPlayer.AddListener(Player.EVENT_MOVE_END, OnUpdatePlayer);
              mPlayer.AddListener(Player.EVENT_UPDATE_DIRECTION, OnUpdatePlayer);
          }

          private void OnUpdatePlayer(int evt, BaseUnit unit, object[] args) {
              Tile tile = GetFront(unit);
              // With no tile in front, nothing changes and the panel keeps its last state.
              if (tile == null) {
                  return;
              }

              switch (tile.Type) {
                  case TileType.RIVER :
                  case TileType.LAKE :
                  case TileType.SEA :
                      Show();
                      // Keeps the bait button hidden while FishingReelPanel is showing.
                      if(!GetPanel<FishingReelPanel>().IsShow())
                          mBaitButton.gameObject.SetActive(true);
                      break;
                  default :
                      Hide();
                      GetPanel<FishingPanel>().Hide();
                      mBaitButton.gameObject.SetActive(false);
                      break;
              }
          }

          private Tile GetFront(BaseUnit unit) {
              int x = unit.Tile.x;
              int y = unit.Tile.y;

              // Directions come in pairs: 0 and 1 step y up, 2 and 3 step x up, 4 and 5 step y
              // down, and 6 and 7 step x down; any other value leaves the unit's own tile.
              switch (unit.Direction) {
                  case 0 :
                  case 1 :
                      y++;
                      break;
                  case 2 :
                  case 3 :
                      x++;
                      break;
                  case 4 :
                  case 5 :
                      y--;
                      break;
                  case 6 :
                  case 7 :
                      x--;
                      break;
              }

              // Negative coordinates clamp to 0, so facing 6 at (0,5) looks at (0,5), the unit's
              // own tile.
              return mMapScene.cMap.GetMapWorld().MapTile.GetTileByCoordinate(x < 0 ? 0 : x, y < 0 ? 0 : y);
          }
      }
  }
