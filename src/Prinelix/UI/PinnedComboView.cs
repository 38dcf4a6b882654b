/*
 * Shows a pinned crafting combination: its title, sprite, material entries and a craftsmanship
 * level group. SetCombo fills everything and resets both levels to 0. Later calls to the level
 * setters color the group white when the current level meets the required one and red otherwise.
 */
using Prinelix.Helpers;
using Prinelix.Utilities;
using Prinelix.Utilities.UGUI;
using Prinelix.UI.Crafting;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
  public class PinnedComboView : PinnedComboViewBase
  {
    [SerializeField] private GameObject _container;

    [SerializeField] private TMPLabelViewAdapter _nameLabel;

    [SerializeField] private GraphicsGroup _craftsmanshipLevelGroup;

    [SerializeField] private TMPLabelViewAdapter _craftsmanshipLevelLabel;

    [SerializeField] private UImageViewAdapter _comboImage;

    [SerializeField] private GameObject _materialContainer;

    [SerializeField] private CombinationMaterialPresenter _materialElement;

    private int _currentLvl;
    private int _requiredLvl;

    public override void SetCombo(CombinationInfo combinationInfo)
    {
      SetTitle(combinationInfo.Term);
      SetSprite(combinationInfo.SpriteAssetPath);
      SetMaterials(combinationInfo.Materials);

      // With both levels at 0, the group is hidden and white until a required level above 0 is
      // set.
      SetCurrentCraftsmanshipLevel(0);
      SetRequiredCraftsmanshipLevel(0);
    }

    public override void SetCurrentCraftsmanshipLevel(int level)
    {
      _currentLvl = level;
      CheckCraftsmanshipLevel();      
    }

    public override void SetRequiredCraftsmanshipLevel(int level)
    {
      _requiredLvl = level;
      _craftsmanshipLevelLabel.Text = _requiredLvl.ToString();
      // A required level of 0 or less hides the group.
      _craftsmanshipLevelGroup.gameObject.SetActive(level > 0);
      CheckCraftsmanshipLevel();      
    }

    private void CheckCraftsmanshipLevel()
    {
      // For example, current 3 with required 5 gives red, while current 5 meets it and gives
      // white.
      _craftsmanshipLevelGroup.SetColor(_currentLvl >= _requiredLvl ? Color.white : (Color)UGUIColor.TEXT_RED);
    }

    private void SetTitle(string title)
    {
      _nameLabel.Text = title;
    }

    private void SetSprite(string spriteAssetPath)
    {
      _comboImage.Sprite = Resources.Load<Sprite>(spriteAssetPath);
    }

    private void SetMaterials(System.Collections.Generic.IEnumerable<MaterialInfo> materials)
    {
      // Old entries are cleared first so repeated SetCombo calls do not stack materials.
      BravaNia.DestroyAllChildren(_materialContainer.transform);

      foreach (var m in materials)
      {
        var combinationMaterialUI = Instantiate(_materialElement);
        combinationMaterialUI.transform.SetParent(_materialContainer.transform, false);
        // Each new entry moves to the front, so entries appear in reverse list order: [A, B, C]
        // shows C, B, A.
        combinationMaterialUI.transform.SetAsFirstSibling();
        combinationMaterialUI.Initialize(m);
      }
    }

    public override void Show()
    {
      _container.SetActive(true);
      base.Show();
    }

    public override void Hide()
    {
      _container.SetActive(false);
      base.Hide();
    }
  }
}
