/*
 * Localizes every UI label under the main camera's Anchor child once game data is ready after each
 * level load. It also looks up strings in GameDataManager's localization table, with optional
 * string.Format arguments.
 */
using UnityEngine;
using System.Collections;

public class LocalizationManager : SingletonMonoBehaviour<LocalizationManager>
{
   protected override void Init ()
   {
   }
   
   // called after a new level has finished loading
   IEnumerator OnLevelWasLoaded(int level)
   {
      // wait until the camera has loaded and game data is ready
      while (UICamera.mainCamera == null || !SingletonMonoBehaviour<GameDataManager>.Instance.GameDataReady)
      {
         // Polls once per frame until both the camera and GameDataReady are there. If either never
         // arrives, the coroutine never ends.
         yield return new WaitForEndOfFrame();
      }

      // localize labels
      GameObject root = UICamera.mainCamera.transform.FindChild("Anchor").gameObject;
      LocalizeLabels(root);
   }

   public void LocalizeLabels(GameObject root)
   {
      // Passing true includes inactive labels. A label without a Localizer gets one added before
      // it is localized.
      UILabel[] labels = root.GetComponentsInChildren<UILabel>(true);
      for (int l = 0; l < labels.Length; l++)
      {
         Localizer localizer = labels[l].gameObject.GetComponent<Localizer>();
         if (localizer == null)
         {
            localizer = labels[l].gameObject.AddComponent<Localizer>();
         }

         localizer.Localize();
      }
   }

   public string LocalizeString(string localizationKey)
   {
      string localization = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict[localizationKey];
      Debug.Log(this + "> Localizing \"" + localizationKey + "\" -> \"" + localization + "\"");
      
      return localization;
   }

   public string LocalizeString(string localizationKey, params object[] args)
   {
      string localization = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict[localizationKey];
      // string.Format throws a FormatException when the text refers to more arguments than args
      // holds.
      string localizedString = string.Format(localization, args);
      Debug.Log(this + "> Localizing \"" + localizationKey + "\" -> \"" + localization + "\" -> \"" + localizedString + "\"");
      
      return localizedString;
   }
}
