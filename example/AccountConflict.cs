/*
 * Builds the account-conflict popups under the object passed in and returns their
 * AccountConflictComparer. The comparer is added first so every button can bind one of its
 * methods. The warning, compare and erase-warning popups and their parts are then made, all hidden
 * except the root. A second Add on root hands them to the comparer's fields by name.
 */
using UnityEngine;
using UnityEngine.UI;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>The account comparer's popups, under the starter so they stay across scenes.</summary>
    static AccountConflictComparer AccountConflict(GameObject initializer)
    {
        GameObject root = Make("AccountConflict", initializer);
        // The buttons below need this instance to exist before they can bind to its methods.
        AccountConflictComparer comparer = Add<AccountConflictComparer>(root);
        GameObject warning = Make("ConflictWarning", root, false);
        Label("ConflictWarningText", warning, "This Facebook account already has progress");
        Button("ContinueCompare", warning, comparer.ContinueCompare);

        GameObject compare = Make("ComparePopup", root, false);
        GameObject local = Make("LocalInfo", compare, false);
        GameObject cloud = Make("CloudInfo", compare, false);
        GameObject erase = Make("EraseWarning", root, false);
        Button("ApplyChanges", erase, () => comparer.ApplyChanges());
        Button("CancelSelection", erase, comparer.CancelSelection);
        Button("SelectLocal", compare, comparer.SelectLocal);
        Button("SelectCloud", compare, comparer.SelectCloud);
        // Each string names a comparer field and the next argument is its value, so the list must
        // stay in name-value pairs. The local and cloud sides each get progress, coins, level and
        // gear labels plus a hidden no-ads marker, kept as matching twins.
        Add<AccountConflictComparer>(root, "warningPopUp", warning, "comparePopUp", compare,
            "loadingCompareAccounts", Make("LoadingCompare", compare, false), "localInfo", local, "cloudInfo", cloud,
            "noAdsLocal", Make("NoAdsLocal", local, false), "noAdsCloud", Make("NoAdsCloud", cloud, false),
            "warningErasePopUp", erase, "separador", Make("Separator", compare, false),
            "loadingCompareText", Label("LoadingCompareText", compare, "Loading accounts...", false),
            "localProgress", Label("LocalProgress", local), "cloudProgress", Label("CloudProgress", cloud),
            "localCoins", Label("LocalCoins", local), "cloudCoins", Label("CloudCoins", cloud),
            "localLevel", Label("LocalLevel", local), "cloudLevel", Label("CloudLevel", cloud),
            "localGear", Label("LocalGear", local), "cloudGear", Label("CloudGear", cloud));
        return comparer;
    }
}
