/*
 * Holds the inspector-set prefabs for building the news list: a view, one prefab per message kind,
 * a divider and a background reference.
 */
using UnityEngine;

public partial class DDNewsRoot : MonoBehaviour {

	public GameObject _viewPrefab;
	public GameObject _duelPrefab;
	public GameObject _generalPrefab;
	public GameObject _eventPrefab;
	public GameObject _healingPrefab;
	public GameObject _kickingPrefab;
	public GameObject _invitePrefab;
	public GameObject _privatePrefab;
	public GameObject _dividerPrefab;
	public GameObject _cellBgRef;
	
}
