/*
 * Action has ADD at 0 and DEL at 1. Inside Game.CasualBundle.UI.House, the bare name Action means
 * this enum.
 */
using BaseGame;
using BaseUI;
using Game.CasualBundle.DataModel.Building;
using Game.CasualBundle.DataModel.Building.House;
using Game.CasualBundle.DataModel.Furniture;
using Game.CasualBundle.SystemExtension;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace Game.CasualBundle.UI.House
{
    public enum Action { ADD, DEL }
}
