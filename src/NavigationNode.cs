/*
 * Keeps one static stack of NavigationPanel shared by every node and applies switch, show-on-top,
 * dismiss and back-to-default operations to it. On Start, each node walks its transform tree, adds
 * a NavigationPanel to each UIPanel it finds and wires buttons and child nodes to itself. The walk
 * stops at nested nodes, which wire their own subtrees. A root node pushes and shows its default
 * panel, and when Escape is pressed it either dismisses the top panel or asks to quit. The stack
 * is cleared on each level load, and parent links decide which panels a node may hide.
 */
using UnityEngine;

public class NavigationNode : MonoBehaviour
{
	private NavigationNode mParent;

	[SerializeField]
	private UIPanel defaultPanel = null;

	[SerializeField]
	private bool isRootNode;

	/// <summary>
	/// Static, so panels from all nodes share one stack; index size - 1 is the top.
	/// </summary>
	private static BetterList<NavigationPanel> mPanelStack = null;

	private static bool mBackKeyDown = false;
	/// <summary>
	/// Stops a second quit dialog from opening until CancelAppQuit clears the flag.
	/// </summary>
	private static bool mShowingQuitDialog = false;

	private void Start() {
		if(mPanelStack == null) {
			mPanelStack = new BetterList<NavigationPanel>();
		}

		SearchNodes(transform);

		if(isRootNode) {
			// Only root nodes push a default panel at start. Other nodes show theirs through
			// BackToDefault or through a DismissPanel that empties the stack.
			StackPush(DefaultPanel());
			ShowPanel(DefaultPanel(), true, false);
		}
	}

	private void Update() {
		if(isRootNode) {
			// The flag is set on key down and cleared on key up, so each press runs
			// HandleAndroidBackKey once.
			if(!mBackKeyDown && Input.GetKeyDown(KeyCode.Escape)) {
				mBackKeyDown = true;
				HandleAndroidBackKey();
			}
			else if(mBackKeyDown && Input.GetKeyUp(KeyCode.Escape)) {
				mBackKeyDown = false;
			}
		}
	}

	void OnLevelWasLoaded(int level) {
		if(mPanelStack != null) {
			mPanelStack.Clear();
		}
	}

	private void HandleAndroidBackKey() {
		if(mPanelStack == null || mPanelStack.size == 0) { return; }
		// StackPeek does not check its size, so an empty stack returns above.
		NavigationProperties props = StackPeek().props;
		// If the top panel can be dismissed, it is closed. Otherwise the quit confirmation opens,
		// with ConfirmAppQuit as "yes" and CancelAppQuit as "no".
		if (props != null && props.canBeDismissed) {
			Navigate(StackPeek(), NavigationButton.NavigationType.DismissPanel);
		}
		else if (!mShowingQuitDialog) {
			mShowingQuitDialog = true;
			GenericPopup.Confirm(SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_AppQuit_title"], SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_AppQuit_message"], new GenericPopup.OnDismissDelegate(ConfirmAppQuit), new GenericPopup.OnDismissDelegate(CancelAppQuit));
		}
	}

	private void ConfirmAppQuit(GenericPopup sender) {
		Application.Quit();
	}

	private void CancelAppQuit(GenericPopup sender) {
		mShowingQuitDialog = false;
	}

	private void SearchNodes(Transform t) {
		for(int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			UIPanel childPanel = child.GetComponent<UIPanel>();
			if(childPanel != null) {
				// The new NavigationPanel is bound to this node and to the panel's
				// NavigationProperties, if it has one; those properties later decide how the panel
				// animates.
				NavigationPanel nPanel = childPanel.gameObject.AddComponent<NavigationPanel>();
				nPanel.props = childPanel.gameObject.GetComponent<NavigationProperties>();
				nPanel.node = this;
			}

			NavigationButton button = child.GetComponent<NavigationButton>();
			if(button != null) {
				button.node = this;
			}

			NavigationNode node = child.GetComponent<NavigationNode>();
			if(node != null) {
				node.mParent = this;
			}
			else {
				SearchNodes(child);
			}
		}
	}

	/// <summary>
	/// Navigate to the specified panel using the specified transition type.
	/// </summary>
	/// <param name="target">Panel to navigate to.</param>
	/// <param name="navigationType">Navigation type.</param>
	/// <param name="changeActiveness">If set to <c>true</c> disable all other panels.</param>
	public void Navigate(NavigationPanel target, NavigationButton.NavigationType navigationType, bool changeActiveness = true) {
		switch(navigationType) {
			case NavigationButton.NavigationType.SwitchToPanel:
				// if the target panel is the same, do nothing
				if(mPanelStack.size > 0 && target == StackPeek()) {
					break;
				}

				// hide all panels in the chain
				while(mPanelStack.size > 0) {
					// Example: root R has child node N, the stack is [r1, n1, n2] and N switches
					// to n3. N's panels n1 and n2 are hidden and removed, then R is an ancestor so
					// the loop stops, giving [r1, n3].
					NavigationNode topNode = StackPeek().node;
					// we can't hide a parent
					if(topNode != this && IsAncestor(topNode)) {
						break;
					}
					else {
						// search for any related panels
						for(int i = 0; i < mPanelStack.size; i++) {
							if(mPanelStack[i].node == topNode) {
								ShowPanel(mPanelStack[i], false);
								mPanelStack.RemoveAt(i);
								i--;
							}
						}
					}
				}

				StackPush(target);
				ShowPanel(target, true, changeActiveness);
				break;

			case NavigationButton.NavigationType.ShowPanelOnTop:
				// if the target panel is the same, do nothing
				if(mPanelStack.size > 0 && target == StackPeek()) {
					break;
				}

				// Nothing is hidden first, so the panel below stays shown underneath.
				StackPush(target);
				ShowPanel(target, true, changeActiveness);
				break;

			case NavigationButton.NavigationType.DismissPanel:
				if(!mPanelStack.Contains(target)) {
					break;
				}

				// A default panel that is the only entry stays on the stack. It gets Hide without
				// deactivation, because togglePanel is false.
				if(mPanelStack.size == 1 && target == DefaultPanel()) {
					ShowPanel(target, false, false);
				}
				else {
					ShowPanel(target, false, changeActiveness);
					// Remove takes the target out wherever it sits, not only from the top.
					mPanelStack.Remove(target);
				}

				if(mPanelStack.size > 0) {
					// Reapplies the status bar, chat and navigation bar settings of the panel now
					// on top.
					NavigationProperties props = StackPeek().props;
					if(props != null) {
						props.SetWidgets();
					}
				}
				else if(defaultPanel != null) {
					StackPush(DefaultPanel());
					ShowPanel(DefaultPanel(), true, true);
				}
				break;

			case NavigationButton.NavigationType.BackToDefault:
				// Unlike SwitchToPanel, this loop does not make an exception for this node, so it
				// stops at the first top panel owned by this node or by an ancestor. The pass
				// below then removes this node's own panels wherever they sit. Example: with [r1,
				// n1, c1], where C is a child of N, N removes c1, stops at n1, removes n1 and
				// pushes its default, giving [r1, nDefault].
				while(mPanelStack.size > 0) {
					NavigationNode topNode = StackPeek().node;
					// exit if any ancestors in the stack
					if(IsAncestor(topNode)) { break; }
					// search for any related panels
					for(int j = 0; j < mPanelStack.size; j++) {
						if(mPanelStack[j].node == topNode) {
							ShowPanel(mPanelStack[j], false);
							mPanelStack.RemoveAt(j);
							j--;
						}
					}
				}
				// search for any panels under this node
				for(int i = 0; i < mPanelStack.size; i++) {
					if(mPanelStack[i].node == this) {
						ShowPanel(mPanelStack[i], false);
						mPanelStack.RemoveAt(i);
						i--;
					}
				}
				// show default panel
				if(defaultPanel != null) {
					StackPush(DefaultPanel());
					ShowPanel(DefaultPanel(), true, true);
				}
				break;
		}
	}

	public static UIPanel PanelStackPeek {
		get {
			// Needs a non-empty stack; returns the UIPanel of the top entry.
			return mPanelStack[mPanelStack.size - 1].GetComponent<UIPanel>();
		}
	}

	public static void DismissAllPanels() {
		if(mPanelStack != null) {
			// Goes from top to bottom and only sends the dismiss messages; entries stay on the
			// stack until OnLevelWasLoaded clears it. Unity's null check also skips panels whose
			// objects were destroyed.
			for(int i = mPanelStack.size - 1; i >= 0; i--) {
				if(mPanelStack[i] != null) {
					mPanelStack[i].BroadcastMessage("PreDismiss", SendMessageOptions.DontRequireReceiver);
					mPanelStack[i].BroadcastMessage("OnDismiss", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	private NavigationPanel DefaultPanel() {
		if(defaultPanel == null) { return null; }
		return defaultPanel.GetComponent<NavigationPanel>();
	}

	private bool IsAncestor(NavigationNode ancestor) {
		// Follows mParent links starting from this node, so a node counts as its own ancestor.
		NavigationNode node = this;
		while(node != null) {
			if(node == ancestor) { return true; }
			node = node.mParent;
		}
		return false;
	}

	private NavigationPanel StackPeek() {
		return mPanelStack[mPanelStack.size - 1];
	}

	private void StackPush(NavigationPanel panel) {
		mPanelStack.Add(panel);
	}

	private void StackPop() {
		mPanelStack.RemoveAt(mPanelStack.size - 1);
	}

	private void ShowPanel(NavigationPanel panel, bool show, bool togglePanel = true) {
		// A null panel, such as a node's missing default, is ignored.
		if(panel != null) {
			if(show) {
				panel.Show(togglePanel);
			}
			else {
				panel.Hide(togglePanel);
			}
		}
	}
}
