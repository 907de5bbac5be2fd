/*
 * Fades decoration meshes that cover the player. Each call collects visible decorate units drawn
 * in front of the player, placed lower on screen, whose bounds hold the player or a point 64 units
 * to either side. Meshes new to that set get a vertex color of white at 0.6 alpha, and meshes that
 * left it go back to opaque white. behindDecorate holds the previous call's set, so only the
 * differences are repainted.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using UnityEngine;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerEnvironment {
        private Player mPlayer;
        
        private List<Mesh> behindDecorate = new List<Mesh>();

        public PlayerEnvironment(Player ply) {
            mPlayer = ply;
        }

        public void ChangeBehindObject(MapWorld mMap) {
            Dictionary<object, BaseUnit> list = mMap.GetUnitStore(UnitType.DECORATE);
            
            List<Mesh> decorate = new List<Mesh>();
            foreach (var x in list.Values) {
                var mesh = x.Object.GetComponent<MeshRenderer>();
                // Only visible meshes whose height differs from the player's tile height by more
                // than 2 are checked.
                if (mesh.isVisible && Mathf.Abs(x.Height - mPlayer.Tile.Height) > 2) {
                    Vector2 selfPos = mPlayer.Object.transform.position;
                    Vector2 decoratePos = x.Object.transform.position;
                    // Tests the player's position and the points 64 units left and right of it, so
                    // a decoration counts when its bounds overlap that horizontal span.
                    var mightInFront = mesh.bounds.Contains(selfPos) || mesh.bounds.Contains(selfPos + (Vector2.right * 64)) || mesh.bounds.Contains(selfPos - (Vector2.right * 64));
                    var infront = mesh.sortingOrder > mPlayer.SortingOrder;
                    var below = decoratePos.y < selfPos.y;
                    if (infront && mightInFront && below) {
                        decorate.Add(x.Object.GetComponent<MeshFilter>().mesh);
                    }
                }
            }

            // Except compares Mesh references: newList holds meshes to fade, originList holds
            // meshes to restore.
            var newList = decorate.Except(behindDecorate).ToList();
            var originList = behindDecorate.Except(decorate).ToList();

            for (int i = 0; i < newList.Count; ++i) {
                changeBehidObject(newList[i], true);
            }

            for (int i = 0; i < originList.Count; ++i) {
                changeBehidObject(originList[i], false);
            }

            behindDecorate = decorate;
        }

        private void changeBehidObject(Mesh changer, 
        bool isFront) {
            // A mesh with no vertex colors gets an array of one entry per vertex, so the loops
            // below cover every vertex.
            if (changer.colors.Length == 0) {
                changer.colors = new Color[changer.vertexCount];
            }
            
            var colors = changer.colors;
            if (isFront) {
                Color targetColor = new Color(1.0f, 1.0f, 1.0f, 0.6f);
                for (int i = 0; i < colors.Length; ++i) {
                    colors[i] = targetColor;
                }
                
                
            }
            else {
                Color targetColor = Color.white;
                for (int i = 0; i < colors.Length; ++i) {
                    colors[i] = targetColor;
                }
            }

            // Mesh.colors returns a copy, so the edited array has to be assigned back for the
            // change to show.
            changer.colors = colors;
        }
    }
}
