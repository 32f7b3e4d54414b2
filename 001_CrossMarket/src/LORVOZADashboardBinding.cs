/*
 * Exposes a static Init method with an empty body, so calling it does nothing.
 */
using UnityEngine;

public class LORVOZADashboardBinding {

    public static void Init() {
    }

}
