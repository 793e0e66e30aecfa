/*
 * Show step for a network that always reports a fill failure on entry, so the chain moves to its
 * next network. ShowLifestreetAd builds a page-side ad overlay through Application.ExternalEval.
 * It injects the network's async loader script using config.SiteId, hides the page element with id
 * 'canvas', and lays a full-screen dark overlay over it. The overlay holds a 300x250 container and
 * a close button that removes the overlay and shows the canvas again. A polling function then
 * renders the slot into the container once the loader is ready.
 */
using UnityEngine;
using Engine;

public class ShowLifestreetAdState : ShowAdState
{
    public ShowLifestreetAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index) {
        NetworkName = "lifestreet";
    }

    public override void EnterState() {
        base.EnterState();
        // preloaded lifestreet ads can't be unloaded, so always trigger a fill failure
        AdFillFailed();
    }

    public void ShowLifestreetAd()
    {
        LifestreetConfig config = PlatformConstants.GetConfig<LifestreetConfig>();

        // The loader script is inserted before the first script tag on the page and is fetched
        // asynchronously. LSM_Slot is therefore not defined yet when the next eval runs.
        Application.ExternalEval(
            "var jscript = document.createElement('script');" +
            "jscript.setAttribute('type', 'text/javascript');" +
            "jscript.async = true;" +
            "jscript.src = '//ads.lfstmedia.com/getad?site=" + config.SiteId + "';" +
            "var stag = document.getElementsByTagName('script')[0];" +
            "stag.parentNode.insertBefore(jscript, stag);");

        // The canvas is hidden, not removed, so the close button can make it visible again.
        string eval = "var unity_canvas = document.getElementById('canvas');" +
            "unity_canvas.style.visibility = 'hidden';";

        //create full screen dark overlay div
        eval += "var ad_div = document.createElement('div');" +
            "ad_div.setAttribute('id', 'lsm_ad_div');" +
            "ad_div.style.textAlign = 'center';" +
            "ad_div.style.position = 'absolute';" +
            "ad_div.style.top = '0';" +
            "ad_div.style.zIndex = '1';" +
            "ad_div.style.width = '100%';" +
            "ad_div.style.height = '100%';" +
            "ad_div.style.backgroundColor = 'rgba(0, 0, 0, 0.85)';" +
            "var ad_container = document.createElement('div');" +
            "ad_container.setAttribute('id', 'lsm_ad_container');" +
            "ad_container.style.position = 'absolute';" +
            "ad_container.style.top = '50%';" +
            "ad_container.style.left = '50%';" +
            "ad_container.style.marginTop = '-125px';" +
            "ad_container.style.marginLeft = '-150px';" +
            "ad_container.style.width = '300px';" +
            "ad_container.style.height = '250px';" +

            //close button
         "var close_button = document.createElement('div');" +
            "close_button.setAttribute('id', 'close_button');" +
            "close_button.style.position = 'absolute';" +
            "close_button.style.top = '50%';" +
            "close_button.style.left = '50%';" +
            "close_button.style.marginTop = '-148px';" +
            "close_button.style.marginLeft = '127px';" +
            "close_button.style.width = '47px';" +
            "close_button.style.height = '47px';" +
            "close_button.style.backgroundImage = 'url(\\'https://assets.example/slots/Web/button_back.png\\')';" +
            "close_button.style.backgroundSize = '47px 47px';" +
            "close_button.style.zIndex = '1';" +
            "close_button.onclick = function() { var elem = document.getElementById('lsm_ad_div'); elem.parentNode.removeChild(elem); var unity_canvas = document.getElementById('canvas'); unity_canvas.style.visibility = 'visible'; };" +

            "ad_div.appendChild(close_button);" +
            "ad_div.appendChild(ad_container);" +
            "var body = document.getElementsByTagName('body')[0];" +
            "var insertionPoint = body.children[0];"
            + "body.insertBefore(ad_div, insertionPoint);";

        // Retries every 20 ms until the loader has defined LSM_Slot, then renders the slot into
        // lsm_ad_container.
        eval += "(function delayedAdBuilder() {if (typeof LSM_Slot !== 'undefined') {LSM_Slot({slot: '" + config.SlotId + "',adkey: '" + config.AdKey + "',ad_size: '300x250',_render_div_id: 'lsm_ad_container'});} else {setTimeout(delayedAdBuilder, 20);}})();";
        Application.ExternalEval(eval);

        // Success is reported as soon as the script is evaluated, without waiting for the ad to
        // render.
        AdFilled();
    }
}
