/*
 * Produces JavaScript, as C# strings, for a host to run inside a web view page of a SIM sale and
 * activation flow: filling fiscal-code and ICCID fields, pressing 'Avanti', swapping page buttons
 * for an 'Esci' confirmation modal, drawing a QR code and hiding page elements. Methods splice
 * caller values into a template after escaping them for a '...' JavaScript literal, while static
 * fields hold fixed scripts. Scripts report back only through chrome.webview.postMessage, with
 * tokens such as 'simCheck', 'exitToHome' and 'exitApp', status text or JSON. The C# side keeps no
 * state: run-once guards live in window flags, and two pairs of scripts share a flag, so whichever
 * runs first on a page decides.
 */
using System;
using System.Text.Encodings.Web;


namespace CymeZa.scripts
{
    /// <summary>
    /// Every member is static and returns or holds a self-contained script, and nothing is cached
    /// between calls, so each call rebuilds the full string. Most scripts are wrapped in an IIFE so
    /// their local names stay out of the page's global scope. simTypeSelected and exitHotspotScript
    /// are not wrapped, and their statements run at the page's top level.
    /// </summary>
    public class ScriptFactory
    {
        // codifica un valore da inserire dentro a '...' in JS
        private static string JsString(string s)
        {
            return s == null ? string.Empty : JavaScriptEncoder.Default.Encode(s);
        }
        #region Pagina di successo della vendita

        /// <summary>
        /// Builds the success-page script. It removes the page's follow-up sections and appends an
        /// 'Attiva la SIM' button, which posts 'simCheck', next to an 'Esci' button that opens a
        /// confirmation modal. The script exits at once when window.__sb_injected_portability is
        /// already set, and createSuccessfulPage uses the same flag, so only the first of the two
        /// to run on a page acts. It tries immediately, then a MutationObserver on the whole
        /// document retries on each change while #sb-action-row is missing. The observer
        /// disconnects on the first change after the row exists. A missing .success__info is
        /// created and appended to body.
        /// </summary>
        public static string createSuccessfulPage2(string returnUrl)
        {
            // Encoded first because the value lands in two single-quoted literals: the confirm
            // handler and the 60-second timer. In this $@ string every JS brace is doubled,
            // leaving {returnUrl} as the only hole, and new JS written with single braces would be
            // read by C# as holes. The timer id is kept in window.__autoHomeTimeoutId so 'Torna
            // alla home' can clear it before navigating. If assigning location.href throws, both
            // paths post 'exitToHome' instead. The timer starts only when buildButtons passes its
            // #sb-action-row check, so observer retries do not start more timers.
            returnUrl = JsString(returnUrl);
            // NOTA: qui devo usare le interpolazioni $"..." e gestire le { } del JS raddoppiandole: {{ ... }}
            return $@"
(function(){{
    if (window.__sb_injected_portability) return;
    window.__sb_injected_portability = true;

    function removeUnwanted(){{
        const selectorsToRemove = [
            '.success__info__cta',
            '.success__info__mgmcode',
            '.success__info__smarttopup',
            '.rating-experience',
            '.shadow-box__container'
        ];
        selectorsToRemove.forEach(sel => document.querySelectorAll(sel).forEach(el => el.remove()));
    }}

    function ensureContainer(){{
        let container = document.querySelector('.success__info');
        if (!container){{
            container = document.createElement('div');
            container.className = 'success__info';
            container.style.marginTop = '30px';
            container.style.textAlign = 'center';
            document.body.appendChild(container);
        }}
        return container;
    }}

    function buildButtons(){{
        // Evita duplicati
        if (document.getElementById('sb-action-row')) return;

        const container = ensureContainer();

        // Riga pulsanti
        const row = document.createElement('div');
        row.id = 'sb-action-row';
        row.style.display = 'flex';
        row.style.justifyContent = 'left';
        row.style.gap = '20px';
        row.style.marginTop = '20px';

        // Pulsante 'Attiva la SIM'
        const attivaButton = document.createElement('button');
        attivaButton.className = 'wt-button wt-button--small wt-button--primary';
        attivaButton.type = 'submit';
        attivaButton.textContent = 'Attiva la SIM';
        attivaButton.onclick = function(){{ chrome.webview.postMessage('simCheck'); }};

        // Pulsante 'Esci'
        const esciButton = document.createElement('button');
        esciButton.className = 'wt-button wt-button--small sb-button-exit';
        esciButton.type = 'button';
        esciButton.style.cssText = `
            width: 182px;
            height: 48px;
            padding: 10px 20px;
            border: 1px solid #038123;
            background: transparent;
            border-radius: 4px;
            font-family: 'Nunito Sans', sans-serif;
            font-size: 16px;
            color: #038123;
            cursor: pointer;
        `;
        esciButton.textContent = 'Esci';

        // Modal uscita
        function showExitModal(){{
            // Overlay
            const overlay = document.createElement('div');
            overlay.id = 'exit-overlay';
            overlay.style.position = 'fixed';
            overlay.style.top = '0';
            overlay.style.left = '0';
            overlay.style.width = '100vw';
            overlay.style.height = '100vh';
            overlay.style.backgroundColor = 'rgba(0,0,0,0.5)';
            overlay.style.display = 'flex';
            overlay.style.alignItems = 'center';
            overlay.style.justifyContent = 'center';
            overlay.style.zIndex = '9999';

            const modal = document.createElement('div');
            modal.style.background = '#FFFFFF';
            modal.style.borderRadius = '4px';
            modal.style.padding = '48px 32px 24px 32px';
            modal.style.display = 'flex';
            modal.style.flexDirection = 'column';
            modal.style.gap = '24px';
            modal.style.width = '520px';
            modal.style.maxHeight = '298px';
            modal.style.fontFamily = 'Nunito Sans, sans-serif';
            modal.style.boxShadow = '0 2px 8px rgba(0,0,0,0.3)';
            modal.style.textAlign = 'center';

            const textSection = document.createElement('div');
            textSection.style.display = 'flex';
            textSection.style.flexDirection = 'column';
            textSection.style.gap = '24px';
            textSection.style.width = '424px';

            const title = document.createElement('div');
            title.innerText = 'Vuoi davvero uscire?';
            title.style.fontSize = '20px';
            title.style.lineHeight = '24px';
            title.style.color = '#49545C';

            const subtitle = document.createElement('div');
            subtitle.innerText = 'Ricorda che uscendo perderai tutti i dati salvati.';
            subtitle.style.fontSize = '16px';
            subtitle.style.lineHeight = '22px';
            subtitle.style.color = '#49545C';

            textSection.appendChild(title);
            textSection.appendChild(subtitle);

            const buttonsSection = document.createElement('div');
            buttonsSection.style.display = 'flex';
            buttonsSection.style.flexDirection = 'column';
            buttonsSection.style.gap = '16px';
            buttonsSection.style.width = '424px';

            const confirmButton = document.createElement('button');
            confirmButton.type = 'button';
            confirmButton.innerText = 'Torna alla home';
            confirmButton.style.width = '424px';
            confirmButton.style.height = '48px';
            confirmButton.style.borderRadius = '4px';
            confirmButton.style.backgroundColor = '#038123';
            confirmButton.style.color = '#FFFFFF';
            confirmButton.style.fontSize = '16px';
            confirmButton.style.fontFamily = 'Nunito Sans, sans-serif';
            confirmButton.style.cursor = 'pointer';
            confirmButton.style.border = 'none';
            confirmButton.style.textAlign = 'center';

            const cancelButton = document.createElement('button');
            cancelButton.type = 'button';
            cancelButton.innerText = 'Annulla';
            cancelButton.style.width = '424px';
            cancelButton.style.height = '44px';
            cancelButton.style.border = '1px solid #038123';
            cancelButton.style.background = 'transparent';
            cancelButton.style.color = '#038123';
            cancelButton.style.fontSize = '16px';
            cancelButton.style.fontFamily = 'Nunito Sans, sans-serif';
            cancelButton.style.cursor = 'pointer';
            cancelButton.style.textAlign = 'center';
            cancelButton.style.borderRadius = '4px';

            buttonsSection.appendChild(confirmButton);
            buttonsSection.appendChild(cancelButton);
            modal.appendChild(textSection);
            modal.appendChild(buttonsSection);
            overlay.appendChild(modal);
            document.body.appendChild(overlay);

            confirmButton.addEventListener('click', function (ev) {{
                ev.preventDefault();
                ev.stopPropagation();

                if (window.__autoHomeTimeoutId) {{
                    clearTimeout(window.__autoHomeTimeoutId);
                    window.__autoHomeTimeoutId = null;
                }}
                // prova navigazione diretta
                try {{
                    window.location.href = '{returnUrl}';
                }} catch (e) {{
                    // fallback verso host
                    try {{ chrome.webview.postMessage('exitToHome'); }} catch (_) {{}}
                }}
                // chiudi il modal
                const overlay = document.getElementById('exit-overlay');
                if (overlay) overlay.remove();
            }});
            cancelButton.addEventListener('click', function (ev) {{
                ev.preventDefault();
                ev.stopPropagation();
                const overlay = document.getElementById('exit-overlay');
                if (overlay) overlay.remove();
            }});
        }}

        esciButton.addEventListener('click', showExitModal);

       
            // Caso normale: Attiva + Esci
            row.appendChild(attivaButton);
            row.appendChild(esciButton);
			const AUTO_HOME_MS = 60 * 1000;
			 window.__autoHomeTimeoutId = setTimeout(function(){{
                try {{
                   window.location.href = '{returnUrl}'; 
                }} catch (e) {{
                    try {{ chrome.webview.postMessage('exitToHome');  }} catch(_){{
                        /* no-op */
                    }}
                }}
            }}, AUTO_HOME_MS);
        

        container.appendChild(row);
    }}

    function tryInject(){{
        removeUnwanted();
        buildButtons();
    }}

    // Primo tentativo immediato
    tryInject();

    // Observer per render dinamico Angular (fino a quando non esiste la row)
    const obs = new MutationObserver(() => {{
        if (!document.getElementById('sb-action-row')) {{
            tryInject();
        }} else {{
            obs.disconnect();
        }}
    }});
    obs.observe(document.documentElement, {{ childList: true, subtree: true }});
}})();
";

        }

        #endregion

        /// <summary>
        /// Returns a single-shot script for the page where the ICCID must be completed. It finds
        /// the label whose trimmed text is exactly 'Completa il codice ICCID' and follows its for
        /// attribute to the input. It writes codice and fires a bubbling input event so the page's
        /// bindings register the change, then clicks the first button whose trimmed text is exactly
        /// 'Avanti'. Each outcome posts a distinct text message to the host: success, missing
        /// button, missing input or missing label. There is no retry, so the host must run it after
        /// the field is rendered, and any change in the label or button wording makes it report not
        /// found.
        /// </summary>
        public static string setICCDAndForward(string codice)
        {
            // The encoded value goes straight into '...' within the JS, so an apostrophe or
            // backslash in codice cannot end the literal. A null codice gives an empty field
            // value, and the button is still clicked.
            codice = JsString(codice);
            // Plain verbatim string joined with +, not interpolated, so JS braces here stay
            // single; turning it into a $@ string would require doubling every brace. The long
            // runs of spaces inside are only whitespace in the emitted script.
            return @"
      (function() {
            // Trova la label per recuperare l'id dell'input
            const label = Array.from(document.querySelectorAll('label'))
                .find(el => el.textContent.trim() === 'Completa il codice ICCID');

            if (label) {
                const inputId = label.getAttribute('for');
                const input = document.getElementById(inputId);

                if (input) {
                    input.value = '" + codice + @"';
                    input.dispatchEvent(new Event('input', { bubbles: true }));

                    // Trova e clicca il bottone Avanti
                    const button = Array.from(document.querySelectorAll('button'))
                        .find(el => el.textContent.trim() === 'Avanti');

        if (button)
        {
                button.click();
                window.chrome.webview.postMessage('ICCID inserito e tasto Avanti cliccato');
            }
        else
        {
                window.chrome.webview.postMessage('Bottone Avanti non trovato');
            }                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                      
    } else {
                    window.chrome.webview.postMessage('Input ICCID non trovato');
                }                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                  
            } else
{
        window.chrome.webview.postMessage('Label ICCID non trovata');
    }
        })();
";
        }

        /// <summary>
        /// Single-shot script that fills the fiscal code and the last ICCID digits, then clicks
        /// 'Avanti'. Both labels must match exactly after trimming: 'Codice fiscale' and 'Ultime 5
        /// cifre ICCID SIM da attivare'. The inputs are found through each label's for attribute,
        /// and each gets a bubbling input event after its value is set. It sets
        /// window.CFscriptInjected unconditionally, and setCFICCIDandClickForward2 returns early on
        /// that flag, so after this runs on a page the polling variant does nothing there. A
        /// missing label of either kind posts 'Label ICCID non trovata'; a missing input of either
        /// kind posts the same input message.
        /// </summary>
        public static string setCFICCIDandClickForward(string codiceFiscale, string iccid)
        {
            // Both values are encoded for single-quoted JS literals. A null argument leaves that
            // field empty, but the script still clicks 'Avanti' as long as labels and inputs are
            // found.
            codiceFiscale = JsString(codiceFiscale);
            // iccid is encoded separately because it is spliced into its own literal for the ICCID
            // input. The script does no length or digit check, so whatever the caller passes is
            // written into the field as is.
            iccid = JsString(iccid);
            // In this $@ string, {codiceFiscale} and {iccid} are the only interpolation holes and
            // every JS brace is doubled. The commented-out alert lines are emitted into the JS as
            // inert comments. The success message names only the ICCID, even though both fields
            // were written before the click.
            return $@"
 
      (function() 
        {{
           
                window.CFscriptInjected = true;
            
            

            // Trova la label per recuperare l'id dell'input
            const labelCF = Array.from(document.querySelectorAll('label'))
                .find(el => el.textContent.trim() === 'Codice fiscale');
            const labelICCID = Array.from(document.querySelectorAll('label'))
                .find(el => el.textContent.trim() === 'Ultime 5 cifre ICCID SIM da attivare');
          // if(!labelICCID){{
            //    alert('Label ICCID non trovata');
            //}}
            //if(!labelCF){{
              //  alert('Label Codice Fiscale non trovata');
            //}}
            if (labelCF && labelICCID) 
            {{
                //alert('Label Label Codice Fiscale e ICCID trovate');
 
                const inputCFId = labelCF.getAttribute('for');
             
                const inputCF = document.getElementById(inputCFId);
                 
                const inputICCIDId = labelICCID.getAttribute('for');
              
                const inputICCID = document.getElementById(inputICCIDId);
              
                //if(!inputCF){{
                  //  alert('Input Codice Fiscale non trovato');
                //}}
                //if(!inputICCID){{
                    //alert('Input ICCID non trovato');
               // }}
                if (inputCF && inputICCID) 
                {{
                   // alert('Input Codice Fiscale e ICCID trovati');
                    inputCF.value = '{codiceFiscale}';
                    inputCF.dispatchEvent(new Event('input', {{ bubbles: true }}));

                    inputICCID.value = '{iccid}';
                    inputICCID.dispatchEvent(new Event('input', {{ bubbles: true }}));

                    // Trova e clicca il bottone Avanti
                    const button = Array.from(document.querySelectorAll('button'))
                        .find(el => el.textContent.trim() === 'Avanti');

                    if (button)
                    {{

                            button.click();
                            window.chrome.webview.postMessage('ICCID inserito e tasto Avanti cliccato');
                    }}
                    else
                    {{
                            window.chrome.webview.postMessage('Bottone Avanti non trovato');
                    }}                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                      
                }} 
                else 
                {{
                   window.chrome.webview.postMessage('Input codice discale non trovato');
                }}                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                  
                }} 
            else
            {{
               
                window.chrome.webview.postMessage('Label ICCID non trovata');
            }}
        }})();";
        }

        public static string setCFICCIDandClickForward2(string codiceFiscale, string iccid)
        {
            // Encoded before interpolation because the value is passed to setInputValue inside a
            // '...' literal. Without encoding, an apostrophe in it would end the literal and the
            // whole injected script would fail to parse.
            codiceFiscale = JsString(codiceFiscale);
            // setInputValue writes through the value setter on HTMLInputElement or
            // HTMLTextAreaElement's prototype rather than through the element itself. It then
            // fires input, change and blur in that order. Elements that are neither INPUT nor
            // TEXTAREA are skipped silently, yet tryRun still counts them as filled. When a
            // label's for attribute finds nothing, the fallback takes the nearest ancestor
            // matching the selector list. Because plain div is in that list, this is usually the
            // label's closest div ancestor, and the first input or textarea inside it is used.
            iccid = JsString(iccid);
            // In the button search, [role=""button""] is the verbatim-string quote escape and
            // reaches JS as [role="button"]. A candidate must be laid out (offsetParent not null,
            // which excludes hidden ancestors and also position:fixed elements), have normalized
            // text containing 'avanti', and be type submit or sit inside a form. Polling tries
            // once at once, then every 200 ms. After more than 6000 ms, about 30 ticks, it stops
            // and posts 'Label/input non trovati'. The early return on window.CFscriptInjected
            // makes a second injection on the same page a no-op.
            return $@"
(function () {{
  // esegui una sola volta
  if (window.CFscriptInjected) return; 
  window.CFscriptInjected = true;

  // normalizza il testo per i confronti
  const norm = s => (s||'').replace(/\u00A0/g,' ').replace(/\s+/g,' ').trim().toLowerCase();

  const wantsCF     = 'codice fiscale';
  const wantsICCID1 = 'ultime 5 cifre iccid sim da attivare';
  const wantsICCID2 = 'ultime 5 cifre iccid';

  // usa il setter nativo per attivare i listeners
  const setInputValue = (el, val) => {{
    const proto = el && el.tagName === 'INPUT' ? HTMLInputElement.prototype 
                 : el && el.tagName === 'TEXTAREA' ? HTMLTextAreaElement.prototype 
                 : null;
    if (!proto) return;
    const desc = Object.getOwnPropertyDescriptor(proto, 'value');
    if (desc && desc.set) desc.set.call(el, val);
    else el.value = val;
    el.dispatchEvent(new Event('input', {{ bubbles: true }}));
    el.dispatchEvent(new Event('change', {{ bubbles: true }}));
    el.dispatchEvent(new Event('blur', {{ bubbles: true }}));
  }};

  const findByLabelText = (txts) => {{
    const labels = Array.from(document.querySelectorAll('label'));
    for (const l of labels) {{
      const t = norm(l.textContent);
      if (txts.some(x => t === x || t.includes(x))) return l;
    }}
    return null;
  }};

  function tryRun() {{
    const labelCF    = findByLabelText([wantsCF]);
    const labelICCID = findByLabelText([wantsICCID1, wantsICCID2]);

    if (!labelCF || !labelICCID) return false;

    // 1) prova con l'attributo for
    let inputCF    = document.getElementById(labelCF.getAttribute('for'));
    let inputICCID = document.getElementById(labelICCID.getAttribute('for'));

    // 2) fallback: cerca input vicini alla label
    if (!inputCF) {{
      inputCF = labelCF.closest('.wt-input, .ng-star-inserted, div, form')?.querySelector('input, textarea');
    }}
    if (!inputICCID) {{
      inputICCID = labelICCID.closest('.wt-input, .ng-star-inserted, div, form')?.querySelector('input, textarea');
    }}

    if (!inputCF || !inputICCID) return false;

    setInputValue(inputCF, '{codiceFiscale}');
    setInputValue(inputICCID, '{iccid}');

    // trova un bottone tipo submit con testo 'Avanti' visibile
    const buttons = Array.from(document.querySelectorAll('button, [role=""button""]'));
    const avanti = buttons.find(b => {{
      const txt = norm(b.textContent);
      const visible = b.offsetParent !== null; // visibile nel layout
      const isSubmit = (b.getAttribute('type')||'').toLowerCase() === 'submit' || b.closest('form');
      return visible && (txt === 'avanti' || txt.includes('avanti')) && isSubmit;
    }});

    if (avanti) {{
      avanti.click();
      try {{ window.chrome?.webview?.postMessage('CF/ICCID compilati e Avanti cliccato'); }} catch {{}}
    }} else {{
      try {{ window.chrome?.webview?.postMessage('Bottone Avanti non trovato'); }} catch {{}}
    }}
    return true;
  }}

  // primo tentativo
  if (tryRun()) return;

  // polling breve (max 6s) per SPA/lazy render
  const t0 = Date.now();
  const id = setInterval(() => {{
    if (tryRun()) {{ clearInterval(id); return; }}
    if (Date.now() - t0 > 6000) {{ clearInterval(id); try {{ window.chrome?.webview?.postMessage('Label/input non trovati'); }} catch {{}} }}
  }}, 200);
}})();";
        }

        /// <summary>
        /// Single-shot script that fills only the fiscal-code field. It needs the exact trimmed
        /// label 'Codice fiscale', finds the input through the label's for attribute, sets the
        /// value and fires a bubbling input event. It clicks no button and posts nothing on
        /// success, only when the label or input is missing. window.OnlyCFscriptInjected is set on
        /// every run without being checked here, so re-running simply writes the value again;
        /// setCF2 sets the same flag.
        /// </summary>
        public static string setCF(string codiceFiscale)
        {
            // Encoded for the single-quoted literal it is concatenated into. A null fiscal code
            // leaves the field empty but still fires the input event.
            codiceFiscale = JsString(codiceFiscale);

            // Concatenated verbatim string, so JS braces stay single. The long padding on some
            // lines is whitespace only.
            return @"
 
      (function() 
        {
window.OnlyCFscriptInjected = true;
            // Trova la label per recuperare l'id dell'input
            const labelCF = Array.from(document.querySelectorAll('label'))
                .find(el => el.textContent.trim() === 'Codice fiscale');
            if (labelCF) 
           
            {
 
                const inputCFId = labelCF.getAttribute('for');
             
                const inputCF = document.getElementById(inputCFId);
              

                if (inputCF) 
                {
                    inputCF.value = '" + codiceFiscale + @"';
                    inputCF.dispatchEvent(new Event('input', { bubbles: true }));                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                               
                } 
                else 
                {
                   window.chrome.webview.postMessage('Input codice discale non trovato');
                }                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                  
                } 
            else
            {
               
                window.chrome.webview.postMessage('Label CF non trovata');
            }
        })();";
        }
        /// <summary>
        /// Polling counterpart of setCF, for the fiscal-code field alone. It uses the same helpers
        /// as setCFICCIDandClickForward2: normalization, label-contains matching, the prototype
        /// value setter, and an input lookup by for attribute with the ancestor fallback. It clicks
        /// nothing and posts nothing on success. After more than 6 s of 200 ms retries without
        /// finding a label and input, it posts 'Label/input non trovati'.
        /// window.OnlyCFscriptInjected is set but never tested, so each injection starts its own
        /// polling.
        /// </summary>
        public static string setCF2(string codiceFiscale)
        {
            // The value ends up as a '...' argument to setInputValue. Without encoding, an
            // apostrophe in it would end the literal and the script would fail to parse.
            codiceFiscale = JsString(codiceFiscale);
            // Plain verbatim string joined with +, so JS braces are single here.
            // setCFICCIDandClickForward2 is interpolated and shares the same helper code, so
            // copying code between the two means adding or removing the brace doubling.
            return @"
            (function () {
             window.OnlyCFscriptInjected = true;

              // normalizza il testo per i confronti
              const norm = s => (s||'').replace(/\u00A0/g,' ').replace(/\s+/g,' ').trim().toLowerCase();

              const wantsCF     = 'codice fiscale';
              

              // usa il setter nativo per attivare i listeners
              const setInputValue = (el, val) => {
                const proto = el && el.tagName === 'INPUT' ? HTMLInputElement.prototype 
                             : el && el.tagName === 'TEXTAREA' ? HTMLTextAreaElement.prototype 
                             : null;
                if (!proto) return;
                const desc = Object.getOwnPropertyDescriptor(proto, 'value');
                if (desc && desc.set) desc.set.call(el, val);
                else el.value = val;
                el.dispatchEvent(new Event('input', { bubbles: true }));
                el.dispatchEvent(new Event('change', { bubbles: true }));
                el.dispatchEvent(new Event('blur', { bubbles: true }));
              };

              const findByLabelText = (txts) => {
                const labels = Array.from(document.querySelectorAll('label'));
                for (const l of labels) {
                  const t = norm(l.textContent);
                  if (txts.some(x => t === x || t.includes(x))) return l;
                }
                return null;
              };

              function tryRun() {
                const labelCF    = findByLabelText([wantsCF]);
               

                if (!labelCF) return false;

                // 1) prova con l'attributo for
                let inputCF    = document.getElementById(labelCF.getAttribute('for'));
             

                // 2) fallback: cerca input vicini alla label
                if (!inputCF) {
                  inputCF = labelCF.closest('.wt-input, .ng-star-inserted, div, form')?.querySelector('input, textarea');
                }
               
                if (!inputCF ) return false;
                setInputValue(inputCF, '" + codiceFiscale + @"');

                return true;
              }

              // primo tentativo
              if (tryRun()) return;

              // polling breve (max 6s) per SPA/lazy render
              const t0 = Date.now();
              const id = setInterval(() => {
                if (tryRun()) { clearInterval(id); return; }
                if (Date.now() - t0 > 6000) { clearInterval(id); try { window.chrome?.webview?.postMessage('Label/input non trovati'); } catch {} }
              }, 200);
            })();";
        }

        #region Pagina di stampa codice a barre
        /// <summary>
        /// Returns the script for the barcode print page. It replaces the contents of #QRCODE with
        /// a QR code for an activation-check address that carries CF and ICCID, and sends the page
        /// to returnUrl after two minutes. It also makes the page's button.btn-close open an
        /// exit-confirmation modal instead of running its inline onclick. The QRCode library is
        /// used if already present on window; otherwise a script tag is added and the QR is drawn
        /// in its onload. Everything runs inside one try/catch that only logs, so changes made
        /// before an exception remain on the page.
        /// </summary>
        public static string generateQrCode(
            string CF,
            string ICCID,
            string returnUrl)
        {
            // escape base per stringhe finite dentro a '...' in JS
            string JsEscape(string s)
            {
                // Null maps to an empty string, so a missing returnUrl produces an empty literal
                // in the script.
                if (s == null) return string.Empty;
                // Backslashes are doubled before apostrophes are escaped, because the other order
                // would also double the backslash just added in front of each apostrophe. For
                // example, c:\x'y becomes c:\\x\'y, which JS reads back as c:\x'y. Only these two
                // characters are rewritten.
                return s.Replace("\\", "\\\\").Replace("'", "\\'");
            }

            // Percent-encoding stops CF from reshaping the query string: a space becomes %20 and &
            // becomes %26, so the value cannot add parameters. The ?? gives an empty cf= parameter
            // instead of the ArgumentNullException that EscapeDataString raises on null.
            string safeCF = Uri.EscapeDataString(CF ?? string.Empty);
            // ICCID is encoded the same way. Digits pass through unchanged, so an all-digit ICCID
            // appears in the URL exactly as given.
            string safeICCID = Uri.EscapeDataString(ICCID ?? string.Empty);

            // The QR payload is this fixed activation-check address with cf and iccid in that
            // order. Whatever scans the code receives both values readable in the URL,
            // percent-encoded only.
            string qrUrl = "https://shop.sim-kiosk.example/attiva/sim-check?" +
                           "cf=" + safeCF +
                           "&iccid=" + safeICCID;

            // The finished URL is placed in a single-quoted JS literal as qrUrl, so it is escaped
            // for that context on top of the per-parameter percent-encoding. Inside the script,
            // renderQr sizes the code from the container width, clamped to 120 to 400 px. A 560 px
            // container gives 400, a 90 px one gives 120, and a width of 0 falls back to 260.
            // renderQr clears qrDiv first, so the resize handler, debounced to 150 ms, redraws the
            // code rather than adding another.
            string safeQrUrl = JsEscape(qrUrl);
            // returnUrl is escaped with the local helper rather than JsString. It is used twice:
            // by the two-minute timer through the returnUrl JS variable, and spliced directly into
            // the confirm handler's literal. The timer is never cleared, so the page leaves after
            // two minutes even while the modal is open. showExitModal returns early when
            // #exit-overlay exists, so repeated close-button clicks still show one modal.
            string safeReturnUrl = JsEscape(returnUrl);

            // NOTA: qui devo usare le interpolazioni $"..." e gestire le { } del JS raddoppiandole: {{ ... }}
            return $@"
(function () {{
    try {{
        var container = document.getElementById('QRCODE');
        var timeoutMs = 2 * 60 * 1000; // 2 minuti
        var qrUrl = '{safeQrUrl}';
        var returnUrl = '{safeReturnUrl}';

        // ===== Funzione per la modale di uscita =====
        function showExitModal() {{
            // Evita di creare più overlay
            if (document.getElementById('exit-overlay')) {{
                return;
            }}

            // Overlay
            const overlay = document.createElement('div');
            overlay.id = 'exit-overlay';
            overlay.style.position = 'fixed';
            overlay.style.top = '0';
            overlay.style.left = '0';
            overlay.style.width = '100vw';
            overlay.style.height = '100vh';
            overlay.style.backgroundColor = 'rgba(0,0,0,0.5)';
            overlay.style.display = 'flex';
            overlay.style.alignItems = 'center';
            overlay.style.justifyContent = 'center';
            overlay.style.zIndex = '9999';

            // Modal box
            const modal = document.createElement('div');
            modal.style.background = '#FFFFFF';
            modal.style.borderRadius = '4px';
            modal.style.padding = '48px 32px 24px 32px';
            modal.style.display = 'flex';
            modal.style.flexDirection = 'column';
            modal.style.gap = '24px';
            modal.style.width = '520px';
            modal.style.maxHeight = '298px';
            modal.style.fontFamily = 'Nunito Sans, sans-serif';
            modal.style.boxShadow = '0 2px 8px rgba(0,0,0,0.3)';
            modal.style.textAlign = 'center';

            // Sezione Testo
            const textSection = document.createElement('div');
            textSection.style.display = 'flex';
            textSection.style.flexDirection = 'column';
            textSection.style.gap = '24px';
            textSection.style.width = '424px';

            const title = document.createElement('div');
            title.innerText = 'Vuoi davvero uscire?';
            title.style.fontSize = '20px';
            title.style.lineHeight = '24px';
            title.style.letterSpacing = '0px';
            title.style.color = '#49545C';

            const subtitle = document.createElement('div');
            subtitle.innerText = 'Ricorda che uscendo perderai tutti i dati salvati.';
            subtitle.style.fontSize = '16px';
            subtitle.style.lineHeight = '22px';
            subtitle.style.letterSpacing = '0px';
            subtitle.style.color = '#49545C';

            textSection.appendChild(title);
            textSection.appendChild(subtitle);

            // Sezione Bottoni
            const buttonsSection = document.createElement('div');
            buttonsSection.style.display = 'flex';
            buttonsSection.style.flexDirection = 'column';
            buttonsSection.style.gap = '16px';
            buttonsSection.style.width = '424px';

            const confirmButton = document.createElement('button');
            confirmButton.innerText = 'Torna alla home';
            confirmButton.style.width = '424px';
            confirmButton.style.height = '48px';
            confirmButton.style.borderRadius = '4px';
            confirmButton.style.backgroundColor = '#038123';
            confirmButton.style.color = '#FFFFFF';
            confirmButton.style.fontSize = '16px';
            confirmButton.style.fontFamily = 'Nunito Sans, sans-serif';
            confirmButton.style.cursor = 'pointer';
            confirmButton.style.border = 'none';
            confirmButton.style.textAlign = 'center';

            const cancelButton = document.createElement('button');
            cancelButton.innerText = 'Annulla';
            cancelButton.style.width = '424px';
            cancelButton.style.height = '44px';
            cancelButton.style.border = '1px solid #038123';
            cancelButton.style.background = 'transparent';
            cancelButton.style.color = '#038123';
            cancelButton.style.fontSize = '16px';
            cancelButton.style.fontFamily = 'Nunito Sans, sans-serif';
            cancelButton.style.cursor = 'pointer';
            cancelButton.style.textAlign = 'center';
            cancelButton.style.borderRadius = '4px';

            buttonsSection.appendChild(confirmButton);
            buttonsSection.appendChild(cancelButton);

            // Assembla il modal
            modal.appendChild(textSection);
            modal.appendChild(buttonsSection);
            overlay.appendChild(modal);
            document.body.appendChild(overlay);

            // Eventi click
            confirmButton.addEventListener('click', function () {{
                // Notifica al Kiosk di tornare alla home
                try {{
                   window.location.href = '{safeReturnUrl}'; 
                }} catch (e) {{
                    console.error('Errore chrome.webview.postMessage:', e);
                }}
            }});

            cancelButton.addEventListener('click', function () {{
                overlay.remove();
            }});
        }}

        // ===== Timer: dopo 2 minuti torna alla home (via redirect pagina) =====
        setTimeout(function () {{
            try {{
                window.location.href = returnUrl;
            }} catch (e) {{
                console.error('Errore redirect alla home:', e);
            }}
        }}, timeoutMs);

        // ===== Inizializza QR nel div#QRCODE =====
        if (!container) {{
            console.warn('Container QR non trovato (#QRCODE)');
        }} else {{
            // Pulisce il contenitore (rimuove l'img esistente)
            while (container.firstChild) {{
                container.removeChild(container.firstChild);
            }}

            // Wrapper del QR
            var qrWrapper = document.createElement('div');
            qrWrapper.id = 'vm-qrcode-wrapper';
            qrWrapper.style.display = 'flex';
            qrWrapper.style.flexDirection = 'column';
            qrWrapper.style.alignItems = 'center';
            qrWrapper.style.justifyContent = 'center';
            qrWrapper.style.width = '100%';
            qrWrapper.style.margin = '0 auto';

            var qrDiv = document.createElement('div');
            qrDiv.id = 'vm-qrcode';
            qrDiv.style.width = '100%';
            qrDiv.style.boxSizing = 'border-box';
            qrWrapper.appendChild(qrDiv);

            container.appendChild(qrWrapper);

            function renderQr() {{
                if (!window.QRCode) {{
                    console.error('QRCode library non presente');
                    return;
                }}

                // Pulisce eventuale QR precedente
                qrDiv.innerHTML = '';

                // Calcola la dimensione in base alla larghezza del contenitore
                var rect = container.getBoundingClientRect();
                var size = rect.width || container.clientWidth || 260;

                // Limiti
                if (size > 400) size = 400;
                if (size < 120) size = 120;

                new QRCode(qrDiv, {{
                    text: qrUrl,
                    width: size,
                    height: size,
                    correctLevel: QRCode.CorrectLevel.H
                }});
            }}

            function createQrResponsive() {{
                if (!window.QRCode) {{
                    console.error('QRCode library non presente');
                    return;
                }}

                renderQr();

                // Ridisegna il QR se cambia la dimensione della finestra
                var resizeTimeout;
                window.addEventListener('resize', function () {{
                    clearTimeout(resizeTimeout);
                    resizeTimeout = setTimeout(renderQr, 150);
                }});
            }}

            // Carica (eventualmente) la libreria QRCode e genera il QR
            if (window.QRCode) {{
                createQrResponsive();
            }} else {{
                var script = document.createElement('script');
                script.src = 'https://cdnjs.cloudflare.com/ajax/libs/qrcodejs/1.0.0/qrcode.min.js';
                script.onload = createQrResponsive;
                script.onerror = function () {{
                    console.error('Impossibile caricare la libreria QRCode');
                }};
                document.head.appendChild(script);
            }}
        }}

        // ===== Override comportamento bottone .btn-close =====
        var closeBtn = document.querySelector('button.btn-close');
        if (closeBtn) {{
            // Rimuove l'onclick inline esistente
            closeBtn.removeAttribute('onclick');

            closeBtn.addEventListener('click', function (e) {{
                e.preventDefault();
                e.stopPropagation();
                showExitModal();
            }});
        }} else {{
            console.warn('Bottone .btn-close non trovato');
        }}
    }} catch (e) {{
        console.error('Errore in generateQrCode:', e);
    }}
}})();";
        }
        #endregion
        /// <summary>
        /// Run-once probe. The IIFE's return value is the completion value of the script, so a host
        /// reading the result of running it gets true the first time on a page, after which the
        /// flag is set, and false afterwards. The flag lives on window, so navigating to a new
        /// document resets it and the probe returns true again.
        /// </summary>
        public static string checkSimTypeScriptInjected = @"
        (function() {
            if (window.__simTypeScriptInjected) {
                return false;
            } else {
                window.__simTypeScriptInjected = true;
                return true;
            }
        })();
    ";

        /// <summary>
        /// Listens at document level, so it also works for an 'Avanti' button under
        /// .button-avanti-sim rendered after injection. On such a click it reads data-esim from the
        /// element carrying both button-choose-sim and sim-type-selected. 'idle-sim' posts
        /// {"simTypeSelected":"SIM_FISICA"} and 'e-sim' posts the same key with ESIM. No selection,
        /// or any other value, posts nothing. The payload is a JSON string, not an object.
        /// window.SimScriptInjected is set but not read here, so each run adds one more listener
        /// and one more message per click.
        /// </summary>
        public static string simTypeSelected = @"
        window.SimScriptInjected = true;
        document.addEventListener('click', function (e) {
            const avantiButton = e.target.closest('.button-avanti-sim button');
            if (avantiButton) {
                const selectedSim = document.querySelector('.button-choose-sim.sim-type-selected');
                if (selectedSim) {
                    const simType = selectedSim.getAttribute('data-esim');
                    if (simType === 'idle-sim') {
                        window.chrome.webview.postMessage(JSON.stringify({ simTypeSelected: 'SIM_FISICA' }));
                    } else if (simType === 'e-sim') {
                        window.chrome.webview.postMessage(JSON.stringify({ simTypeSelected: 'ESIM' }));
                    }
                }
            }
        });
    ";

        /// <summary>
        /// Swaps the first button.sb-button-back for an 'Esci' button. A new .sb-actions__item
        /// wrapper holding the button is inserted just before the back button's wrapper, and that
        /// wrapper is then removed, so the new button takes the same slot in the actions row.
        /// Clicking it appends a full-screen overlay (z-index 9999) with the confirmation modal.
        /// 'Torna alla home' posts 'exitToHome' and leaves navigation to the host; 'Annulla'
        /// removes the overlay. If the back button or its wrapper is absent, nothing changes. The
        /// doubled quotes are verbatim-string escapes and reach JS as plain double quotes.
        /// </summary>
        public static string removeBackButton = @"
        (function() {
            // Rimuove il tasto 'Indietro'
            let backButton = document.querySelector('button.sb-button-back');
            if (backButton) {
                let wrapper = backButton.closest('.sb-actions__item');
                if (wrapper) {
                    // Crea il nuovo tasto 'Esci'
                    let exitButtonWrapper = document.createElement('div');
                    exitButtonWrapper.className = 'sb-actions__item';

                    let exitButtonHtml = `
                    <button class=""sb-button-exit"" type=""button"" style=""
                        width: 182px;
                        height: 48px;
                        padding: 12px 0;
                        border: 1px solid #038123;
                        background: transparent;
                        border-radius: 4px;
                        font-family: 'Nunito Sans', sans-serif;
                        font-size: 16px;
                        color: #038123;
                        display: flex;
                        align-items: center;
                        justify-content: center;
                        gap: 10px;
                        cursor: pointer;
                    "">
                        Esci
                    </button>
                `;

                    exitButtonWrapper.innerHTML = exitButtonHtml;

                    // Inserisce il nuovo tasto prima di rimuovere l'originale
                    wrapper.parentNode.insertBefore(exitButtonWrapper, wrapper);

                    // Rimuove il vecchio tasto
                    wrapper.remove();

                    // Funzione per creare overlay e modal
            function showExitModal() {
                // Overlay
                const overlay = document.createElement('div');
                overlay.id = 'exit-overlay';
                overlay.style.position = 'fixed';
                overlay.style.top = '0';
                overlay.style.left = '0';
                overlay.style.width = '100vw';
                overlay.style.height = '100vh';
                overlay.style.backgroundColor = 'rgba(0,0,0,0.5)';
                overlay.style.display = 'flex';
                overlay.style.alignItems = 'center';
                overlay.style.justifyContent = 'center';
                overlay.style.zIndex = '9999';

                // Modal box
                const modal = document.createElement('div');
                modal.style.background = '#FFFFFF';
                modal.style.borderRadius = '4px';
                modal.style.padding = '48px 32px 24px 32px';
                modal.style.display = 'flex';
                modal.style.flexDirection = 'column';
                modal.style.gap = '24px';
                modal.style.width = '520px';
                modal.style.maxHeight = '298px';
                modal.style.fontFamily = 'Nunito Sans, sans-serif';
                modal.style.boxShadow = '0 2px 8px rgba(0,0,0,0.3)';
                modal.style.textAlign = 'center';

                // Sezione Testo
                const textSection = document.createElement('div');
                textSection.style.display = 'flex';
                textSection.style.flexDirection = 'column';
                textSection.style.gap = '24px';
                textSection.style.width = '424px';

                const title = document.createElement('div');
                title.innerText = 'Vuoi davvero uscire?';
                title.style.fontSize = '20px';
                title.style.lineHeight = '24px';
                title.style.letterSpacing = '0px';
                title.style.color = '#49545C';

                const subtitle = document.createElement('div');
                subtitle.innerText = 'Ricorda che uscendo perderai tutti i dati salvati.';
                subtitle.style.fontSize = '16px';
                subtitle.style.lineHeight = '22px';
                subtitle.style.letterSpacing = '0px';
                subtitle.style.color = '#49545C';

                textSection.appendChild(title);
                textSection.appendChild(subtitle);
                
                 // Sezione Bottoni
                const buttonsSection = document.createElement('div');
                buttonsSection.style.display = 'flex';
                buttonsSection.style.flexDirection = 'column';
                buttonsSection.style.gap = '16px';
                buttonsSection.style.width = '424px';

                const confirmButton = document.createElement('button');
                confirmButton.innerText = 'Torna alla home';
                confirmButton.style.width = '424px';
                confirmButton.style.height = '48px';
                confirmButton.style.borderRadius = '4px';
                confirmButton.style.backgroundColor = '#038123';
                confirmButton.style.color = '#FFFFFF';
                confirmButton.style.fontSize = '16px';
                confirmButton.style.fontFamily = 'Nunito Sans, sans-serif';
                confirmButton.style.cursor = 'pointer';
                confirmButton.style.border = 'none';
                confirmButton.style.textAlign = 'center';

                const cancelButton = document.createElement('button');
                cancelButton.innerText = 'Annulla';
                cancelButton.style.width = '424px';
                cancelButton.style.height = '44px';
                cancelButton.style.border = '1px solid #038123';
                cancelButton.style.background = 'transparent';
                cancelButton.style.color = '#038123';
                cancelButton.style.fontSize = '16px';
                cancelButton.style.fontFamily = 'Nunito Sans, sans-serif';
                cancelButton.style.cursor = 'pointer';
                cancelButton.style.textAlign = 'center';
                cancelButton.style.borderRadius = '4px';

                buttonsSection.appendChild(confirmButton);
                buttonsSection.appendChild(cancelButton);


                // Assembla il modal
                modal.appendChild(textSection);
                modal.appendChild(buttonsSection);
                overlay.appendChild(modal);
                document.body.appendChild(overlay);

                // Eventi click
                confirmButton.addEventListener('click', function () {
                    chrome.webview.postMessage('exitToHome');
                });

                cancelButton.addEventListener('click', function () {
                    overlay.remove();
                });
            }
// Evento click sul bottone Esci
            const exitButton = exitButtonWrapper.querySelector('button.sb-button-exit');
            if (exitButton) {
                exitButton.addEventListener('click', showExitModal);
            }
                }
            }
        })();
    ";
        /// <summary>
        /// Same swap of the back button for an 'Esci' button as removeBackButton, but the modal is
        /// a smaller box built through innerHTML. Its buttons are looked up with getElementById
        /// right after the overlay is appended, so the ids confirm-exit and cancel-exit must not
        /// already exist on the page. Confirm posts 'exitToHome' and leaves navigation to the host;
        /// cancel removes this overlay. Nothing happens when the back button or its
        /// .sb-actions__item wrapper is missing.
        /// </summary>
        public static string removeBackButtonNew = @"
        (function() {
            // Rimuove il tasto 'Indietro'
            let backButton = document.querySelector('button.sb-button-back');
            if (backButton) {
                let wrapper = backButton.closest('.sb-actions__item');
                if (wrapper) {
                    // Crea il nuovo tasto 'Esci'
                    let exitButtonWrapper = document.createElement('div');
                    exitButtonWrapper.className = 'sb-actions__item';

                    let exitButtonHtml = `
                        <button class=""sb-button-exit"" type='button' style=""width: 182px;
                            height: 48px;
                            padding: 12px 0;
                            border: 1px solid #038123;
                            background: transparent;
                            border-radius: 4px;
                            font-family: 'Nunito Sans', sans-serif;
                            font-size: 16px;
                            color: #038123;
                            display: flex;
                            align-items: center;
                            justify-content: center;
                            gap: 10px;
                            cursor: pointer;"">
                            Esci
                        </button>
                    `;

                    exitButtonWrapper.innerHTML = exitButtonHtml;

                    // Inserisce il nuovo tasto prima di rimuovere l'originale
                    wrapper.parentNode.insertBefore(exitButtonWrapper, wrapper);

                    // Rimuove il vecchio tasto
                    wrapper.remove();

                      // Funzione per creare overlay e modal
            function showExitModal() {
                // Overlay
                const overlay = document.createElement('div');
                overlay.id = 'exit-overlay';
                overlay.style.position = 'fixed';
                overlay.style.top = '0';
                overlay.style.left = '0';
                overlay.style.width = '100vw';
                overlay.style.height = '100vh';
                overlay.style.backgroundColor = 'rgba(0,0,0,0.5)';
                overlay.style.display = 'flex';
                overlay.style.alignItems = 'center';
                overlay.style.justifyContent = 'center';
                overlay.style.zIndex = '9999';

                // Modal box
                const modal = document.createElement('div');
                modal.style.background = 'white';
                modal.style.borderRadius = '8px';
                modal.style.padding = '24px';
                modal.style.textAlign = 'center';
                modal.style.minWidth = '300px';
                modal.style.fontFamily = 'Nunito Sans, sans-serif';

                modal.innerHTML = `
                    <p style='font-size: 18px; margin-bottom: 20px;'>Vuoi davvero uscire?</p>
                    <div style='display: flex; gap: 12px; justify-content: center;'>
                        <button id='confirm-exit' style='
                            padding: 10px 16px;
                            border: 1px solid #038123;
                            background: #038123;
                            color: white;
                            font-size: 16px;
                            border-radius: 4px;
                            cursor: pointer;
                        '>Torna alla home</button>
                        <button id='cancel-exit' style='
                            padding: 10px 16px;
                            border: 1px solid #ccc;
                            background: white;
                            color: #333;
                            font-size: 16px;
                            border-radius: 4px;
                            cursor: pointer;
                        '>Annulla</button>
                    </div>
                `;

                overlay.appendChild(modal);
                document.body.appendChild(overlay);

                document.getElementById('confirm-exit').addEventListener('click', function() {
                    chrome.webview.postMessage('exitToHome');
                });

                document.getElementById('cancel-exit').addEventListener('click', function() {
                    overlay.remove();
                });
            }
                    // Aggiunge l'evento click con popup di conferma
                    let exitButton = exitButtonWrapper.querySelector('button.sb-button-exit');
                    if (exitButton) {
                       exitButton.addEventListener('click', showExitModal);
                    }
                }
            }
        })();
    ";

        /// <summary>
        /// Hooks the 'Avanti' submit button present at injection time: a primary wt-button of type
        /// submit with exact trimmed text 'Avanti'. On each click it posts the value of the first
        /// input that has both the wt-input__input and sb-transform-uppercase classes. The message
        /// is an object {codiceFiscale: value}, not a string, so the host must read it as JSON. The
        /// value is sent as found in the field, with no conversion or check here. If the page later
        /// re-renders the button, the listener stays on the old element.
        /// </summary>
        public static string leggiCodiceFiscale = @"
        (function() {
                 const avantiBtn = Array.from(document.querySelectorAll('button.wt-button.wt-button--primary[type=""submit""]'))
            .find(btn => btn.textContent.trim() === 'Avanti');
            if (avantiBtn) {
                avantiBtn.addEventListener('click', () => {
                    const cfInput = document.querySelector('input.wt-input__input.sb-transform-uppercase');
                    if (cfInput) {
                        window.chrome.webview.postMessage({ codiceFiscale: cfInput.value });
                    }
                });
            }
        })();";

        /// <summary>
        /// Immediate, single-pass form of the success-page button row. It removes the same
        /// sections, reuses or creates .success__info, and appends an 'Attiva la SIM' button that
        /// posts 'simCheck' plus an 'Esci' button whose modal posts 'exitToHome'. Unlike
        /// createSuccessfulPage2, it has no auto-home timer, no MutationObserver retry and no row
        /// id, and its confirm button leaves navigation to the host. It shares
        /// window.__sb_injected_portability with createSuccessfulPage2, so after either has run on
        /// a page the other returns at once. If .success__info appears only later, the row sits in
        /// a container appended to body.
        /// </summary>
        public static string createSuccessfulPage = @"
               (function(){
	     if (window.__sb_injected_portability) return;
            window.__sb_injected_portability = true;
	   // Rimuovi elementi indesiderati
       const selectorsToRemove = [
           '.success__info__cta',
           '.success__info__mgmcode',
           '.success__info__smarttopup',
           '.rating-experience',
           '.shadow-box__container'
       ];

       selectorsToRemove.forEach(selector => {
           document.querySelectorAll(selector).forEach(el => el.remove());
       });

       // Crea contenitore se non esiste
       let container = document.querySelector('.success__info');
       if (!container) {
           container = document.createElement('div');
           container.className = 'success__info';
           container.style.marginTop = '30px';
           container.style.textAlign = 'center';
           document.body.appendChild(container);
       }

       // Crea contenitore riga
       const row = document.createElement('div');
       row.style.display = 'flex';
       row.style.justifyContent = 'left';
       row.style.gap = '20px'; // spazio tra i pulsanti
       row.style.marginTop = '20px';

       // Pulsante 'Attiva la SIM'
       const attivaButton = document.createElement('button');
       attivaButton.className = 'wt-button wt-button--small wt-button--primary';
       attivaButton.type = 'submit';
       attivaButton.textContent = 'Attiva la SIM';
       attivaButton.onclick = function() {
            chrome.webview.postMessage('simCheck');
       };

       // Pulsante 'Esci'
       const esciButton = document.createElement('button');
       esciButton.className = 'wt-button wt-button--small sb-button-exit';
       esciButton.type = 'button';
       esciButton.style.cssText = `
           width: 182px;
           height: 48px;
           padding: 10px 20px;
           border: 1px solid #038123;
           background: transparent;
           border-radius: 4px;
           font-family: 'Nunito Sans', sans-serif;
           font-size: 16px;
           color: #038123;
           cursor: pointer;
       `;

// Funzione per creare overlay e modal
           function showExitModal() {
               // Overlay
               const overlay = document.createElement('div');
               overlay.id = 'exit-overlay';
               overlay.style.position = 'fixed';
               overlay.style.top = '0';
               overlay.style.left = '0';
               overlay.style.width = '100vw';
               overlay.style.height = '100vh';
               overlay.style.backgroundColor = 'rgba(0,0,0,0.5)';
               overlay.style.display = 'flex';
               overlay.style.alignItems = 'center';
               overlay.style.justifyContent = 'center';
               overlay.style.zIndex = '9999';

               // Modal box
               const modal = document.createElement('div');
               modal.style.background = '#FFFFFF';
               modal.style.borderRadius = '4px';
               modal.style.padding = '48px 32px 24px 32px';
               modal.style.display = 'flex';
               modal.style.flexDirection = 'column';
               modal.style.gap = '24px';
               modal.style.width = '520px';
               modal.style.maxHeight = '298px';
               modal.style.fontFamily = 'Nunito Sans, sans-serif';
               modal.style.boxShadow = '0 2px 8px rgba(0,0,0,0.3)';
               modal.style.textAlign = 'center';

               // Sezione Testo
               const textSection = document.createElement('div');
               textSection.style.display = 'flex';
               textSection.style.flexDirection = 'column';
               textSection.style.gap = '24px';
               textSection.style.width = '424px';

               const title = document.createElement('div');
               title.innerText = 'Vuoi davvero uscire?';
               title.style.fontSize = '20px';
               title.style.lineHeight = '24px';
               title.style.letterSpacing = '0px';
               title.style.color = '#49545C';

               const subtitle = document.createElement('div');
               subtitle.innerText = 'Ricorda che uscendo perderai tutti i dati salvati.';
               subtitle.style.fontSize = '16px';
               subtitle.style.lineHeight = '22px';
               subtitle.style.letterSpacing = '0px';
               subtitle.style.color = '#49545C';

               textSection.appendChild(title);
               textSection.appendChild(subtitle);

                // Sezione Bottoni
               const buttonsSection = document.createElement('div');
               buttonsSection.style.display = 'flex';
               buttonsSection.style.flexDirection = 'column';
               buttonsSection.style.gap = '16px';
               buttonsSection.style.width = '424px';

               const confirmButton = document.createElement('button');
               confirmButton.innerText = 'Torna alla home';
               confirmButton.style.width = '424px';
               confirmButton.style.height = '48px';
               confirmButton.style.borderRadius = '4px';
               confirmButton.style.backgroundColor = '#038123';
               confirmButton.style.color = '#FFFFFF';
               confirmButton.style.fontSize = '16px';
               confirmButton.style.fontFamily = 'Nunito Sans, sans-serif';
               confirmButton.style.cursor = 'pointer';
               confirmButton.style.border = 'none';
               confirmButton.style.textAlign = 'center';

               const cancelButton = document.createElement('button');
               cancelButton.innerText = 'Annulla';
               cancelButton.style.width = '424px';
               cancelButton.style.height = '44px';
               cancelButton.style.border = '1px solid #038123';
               cancelButton.style.background = 'transparent';
               cancelButton.style.color = '#038123';
               cancelButton.style.fontSize = '16px';
               cancelButton.style.fontFamily = 'Nunito Sans, sans-serif';
               cancelButton.style.cursor = 'pointer';
               cancelButton.style.textAlign = 'center';
               cancelButton.style.borderRadius = '4px';

               buttonsSection.appendChild(confirmButton);
               buttonsSection.appendChild(cancelButton);


               // Assembla il modal
               modal.appendChild(textSection);
               modal.appendChild(buttonsSection);
               overlay.appendChild(modal);
               document.body.appendChild(overlay);

               // Eventi click
               confirmButton.addEventListener('click', function () {
                   chrome.webview.postMessage('exitToHome');
               });

               cancelButton.addEventListener('click', function () {
                   overlay.remove();
               });
           }
       // Imposta il testo e l'azione del pulsante 'Esci'
       esciButton.textContent = 'Esci';
       esciButton.addEventListener('click', showExitModal);

       // Aggiungi pulsanti al contenitore riga
       row.appendChild(attivaButton);
       row.appendChild(esciButton);

       // Aggiungi riga al container principale
       container.appendChild(row);
	   })();
        ";

        /// <summary>
        /// Hidden exit gesture: five clicks inside the top-left 50×50 px of the viewport, each
        /// within 2 s of the previous corner click, post 'exitApp' to the host. Clicks elsewhere
        /// neither count nor reset the run; only a gap of 2 s or more restarts the count at 1. For
        /// example, corner clicks at 0, 1.5, 3, 4.5 and 6 s reach 5 and post, while a 2.1 s pause
        /// before the fourth click restarts the count. Every further quick click after the fifth
        /// posts again. clickCount and lastClick are top-level let bindings, so a second injection
        /// into the same document throws a redeclaration error and adds no second listener.
        /// </summary>
        public static string exitHotspotScript = @"
                let clickCount = 0;
                let lastClick = Date.now();
                window.scriptInjected = true;
                document.addEventListener('click', function (e) {
                    // Controlla se il clic è in alto a sinistra (entro 50x50 px)
                    if (e.clientX < 50 && e.clientY < 50) {
                        if ((Date.now() - lastClick) < 2000) {
                            clickCount++;
                        } else {
                            clickCount = 1;
                        }
                        lastClick = Date.now();

                        if (clickCount >= 5) {
                            // Invia un messaggio al backend WPF
                            chrome.webview.postMessage('exitApp');
                        }
                    }
                });
            ";
        /// <summary>
        /// Relabels the first element in document order matching
        /// button.wt-button.wt-button--primary[type=submit] to 'Acquista', in both its text and its
        /// aria-label. Setting textContent replaces any child markup inside the button, such as
        /// icons. It runs once against the current DOM, so a button rendered or re-rendered later
        /// keeps the page's own label. The flag is set for the host and not read here.
        /// </summary>
        public static string ChangePaymentLabelScript = @"
        (function() {
            window.ChangePaymentLabelScriptInjected = true;
            const paymentBtn = document.querySelector('button.wt-button.wt-button--primary[type=""submit""]');
            if(paymentBtn){
                 paymentBtn.textContent = 'Acquista';
                paymentBtn.setAttribute('aria-label', 'Acquista'); // per accessibilità
            }     
        })();";

        /// <summary>
        /// Hides the eSIM explanation link in three ways. It removes .what-is-esim elements and
        /// removes any div whose whole trimmed, lowercased text equals the sentence. It also adds a
        /// style element, once and found by its id, that hides the selector with !important, which
        /// also covers matching elements inserted between observer callbacks. It runs at
        /// DOMContentLoaded, or at once if parsing is done, and the MutationObserver then calls
        /// removeTarget on every change for the life of the page. ${SELECTOR} is a JS template
        /// placeholder, not C# interpolation, since this string has no $.
        /// </summary>
        public static string RemoveESIMLinkScript = @"
            (() => {
  const SELECTOR = '.what-is-esim';

  const hardHide = () => {
    if (!document.getElementById('kiosk-hide-what-is-esim')) {
      const s = document.createElement('style');
      s.id = 'kiosk-hide-what-is-esim';
      s.textContent = `
        ${SELECTOR} { 
          display: none !important; 
          visibility: hidden !important; 
          height: 0 !important; 
          overflow: hidden !important;
        }
      `;
      document.documentElement.appendChild(s);
    }
  };

  const removeTarget = () => {
    document.querySelectorAll(SELECTOR).forEach(el => el.remove());

    // Fallback per varianti di markup: rimuovi div che contiene esattamente quel testo
    const txt = ""Scopri cos'è una eSIM e con quali smartphone è compatibile"".toLowerCase();
    document.querySelectorAll('div').forEach(div => {
      const t = (div.textContent || '').trim().toLowerCase();
      if (t === txt) div.remove();
    });

    hardHide();
  };

  if (document.readyState === 'loading') {
    document.addEventListener('DOMContentLoaded', removeTarget, { once: true });
  } else {
    removeTarget();
  }

  const obs = new MutationObserver(removeTarget);
  obs.observe(document.documentElement, { childList: true, subtree: true });
})();

        ";

    }
}
