/*
 * Holds an end card's logo, panel, player name text and profile image.
 */
using UnityEngine;
using TMPro;

public class EndCardUIElements : MonoBehaviour {

	public GameObject LogoGameObject;

	public GameObject EndCardPanel;

	public TextMeshProUGUI PlayerNameText;

	public ProfileImageElements ProfileImage;

}
