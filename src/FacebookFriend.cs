/*
 * Plain data holder for one friend's id, name, picture texture and URL, and score.
 */
using UnityEngine;

public class FacebookFriend
{
	public string friend_id;
	public string friend_name;
	public Texture2D friend_picture;
	public string friend_picture_url;
	public int friend_score;
}
