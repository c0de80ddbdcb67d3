using System.Collections.Generic;
using I2.Loc;
using RoadTrip2017.User;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
    /// <summary>
    /// Player picker: one row per profile, the current one selected. Rows create, rename, select and
    /// delete profiles; the selected player can't be deleted.
    /// </summary>
    public class DialogSelectPlayer : DialogBase<DialogSelectPlayer, Views.DialogSelectPlayer>
    {
        [SerializeField] private Views.Player playerPrefab;

        private readonly List<Views.Player> players = new List<Views.Player>();

        public override void Setup()
        {
            players.Clear();
            foreach (var playerProfile in playerProfiles.Profiles)
            {
                AddPlayer(playerProfile);
            }

            dialogView.CreateNewPlayerButton.onClick.RemoveAllListeners();
            dialogView.CreateNewPlayerButton.onClick.AddListener(OnCreateNewPlayerButtonClicked);

            dialogView.SelectPlayerButton.onClick.RemoveAllListeners();
            dialogView.SelectPlayerButton.onClick.AddListener(dialogView.Close);

            dialogView.SetPositions();
            dialogView.GotoPosition(playerProfiles.Profiles.IndexOf(playerProfiles.Current));
        }

        private Views.Player AddPlayer(PlayerProfile playerProfile)
        {
            var player = Instantiate(playerPrefab, dialogView.Content, false);
            player.name = playerProfile.Name;
            player.Id = playerProfile.Id;
            player.PlayerName.text = playerProfile.Name;
            ShowSelected(player, playerProfile == playerProfiles.Current);

            player.SelectEvent += OnPlayerSelected;
            player.EditedEvent += OnPlayerEdited;
            player.DeleteEvent += OnPlayerDeleted;
            players.Add(player);
            return player;
        }

        private static void ShowSelected(Views.Player player, bool isSelected)
        {
            player.ShowSelected(isSelected);
            player.SetEnableDelete(!isSelected);
        }

        /// <summary>
        /// The new player gets the next numbered name, and its row starts in edit mode so the name
        /// can be typed at once.
        /// </summary>
        private void OnCreateNewPlayerButtonClicked()
        {
            var playerProfile = playerProfiles.CreateNewPlayerProfile(
                string.Format(ScriptLocalization.Get("PLAYER_PLAYER"), playerProfiles.Profiles.Count + 1));
            playerProfiles.Add(playerProfile);

            var player = AddPlayer(playerProfile);
            player.CurrentMode = Views.Player.Mode.Edit;

            dialogView.SetPositions();
            dialogView.GotoPosition(players.Count - 1);
        }

        private void OnPlayerSelected(Views.Player player)
        {
            playerProfiles.ChangePlayerProfile(playerProfiles.GetPlayerProfileWithId(player.Id));
            foreach (var row in players)
            {
                ShowSelected(row, row == player);
            }
        }

        private void OnPlayerEdited(Views.Player player)
        {
            var playerProfile = playerProfiles.GetPlayerProfileWithId(player.Id);
            playerProfile.Name = player.PlayerName.text;
            player.name = playerProfile.Name;
            playerProfiles.Save();
        }

        /// <summary>
        /// Removes the profile with its folder, then its row.
        /// </summary>
        private void OnPlayerDeleted(Views.Player player)
        {
            playerProfiles.Remove(playerProfiles.GetPlayerProfileWithId(player.Id), true);
            players.Remove(player);
            Destroy(player.gameObject);
        }
    }
}
