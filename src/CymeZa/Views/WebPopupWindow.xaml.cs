/*
 * Kiosk-style window that shows one web page in a WebView2 control with parts of that page
 * stripped away. When the window loads, InitAsync initialises the browser core, turns off
 * developer tools, the status bar and context menus, and registers a script to run in every new
 * document. Only after that does it navigate to the URL given to the constructor. The script
 * removes the page's header, FAQ button, call-centre widget and footer, adds a hiding stylesheet
 * as a backup, and repeats the removal as the page changes. Any failure during setup shows an
 * error box and closes the window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace CymeZa.Views
{
    public partial class WebPopupWindow : Window
    {
        readonly string _url;

        public WebPopupWindow(string url)
        {
            InitializeComponent();
            _url = url;
            // The async lambda is event-handler style; InitAsync catches its own exceptions, so
            // none escapes the handler.
            Loaded += async (_, __) => await InitAsync();
        }

        async Task InitAsync()
        {
            try
            {
                // CoreWebView2 is null until this call completes, so the settings below must come
                // after it.
                await Web.EnsureCoreWebView2Async();

                // Impostazioni minime per kiosk/pubblico
                Web.CoreWebView2.Settings.AreDevToolsEnabled = false;
                Web.CoreWebView2.Settings.IsStatusBarEnabled = false;
                // Keeps the browser's own error page, so a failed navigation still shows
                // something.
                Web.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = true;
                Web.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

                // The script runs in the page before the page's own scripts. removeEls deletes
                // elements matching SELECTORS and any control whose text is exactly the FAQ label.
                // It also deletes footers containing the listed rights, privacy, terms or
                // service-charter phrases, and the container around any tel: link. It then adds
                // the hard-hide stylesheet, only once, since it checks for it by id. removeEls
                // runs at DOMContentLoaded, or at once if parsing is already past that point. A
                // MutationObserver runs it again on any subtree change, and once the page stops
                // changing, a pass that removes nothing ends the cycle.
                var script = @"
 (() => {
  // === Selettori da rimuovere (header + FAQ + call center + footer) ===
  const SELECTORS = [
    // HEADER
    '.main-header.aem-GridColumn.aem-GridColumn--default--12',
    'header.js-header.header',
    '.header__navigation',
    '.header__hamburger',
    '.header__logo',

    // BLOCCO ""Vedi tutte le FAQ""
    '.experiencefragment.aem-GridColumn.aem-GridColumn--default--12',
    '.cmp-experiencefragment--button-faq',
    'section.modular-content__wrapper-big.text-center',
    '.button.button--big.button--primary.button--green',

    // CALL CENTER WIDGET
    '.call_center.call-center',
    '.js-call-center-tool',
    '.call-center-tool',
    '.call-center-tool__wrapper',
    '.call-center-tool__icon',
    '.call-center-tool__text',

    // FOOTER
    '.main-footer.aem-GridColumn.aem-GridColumn--default--12',
    '.footer > footer',
    '.footer',
    '.right-reserved-light',
    '.right-reserved',
    '.general-privacy',
    '.general-condition'
  ];

  // CSS di hard-hide per ogni evenienza
  const HARD_HIDE_CSS = `
    /* Header */
    .main-header.aem-GridColumn.aem-GridColumn--default--12,
    header.js-header.header,
    .header__navigation,
    .header__hamburger,
    .header__logo { display:none !important; visibility:hidden !important; height:0 !important; overflow:hidden !important; }

    /* FAQ */
    .experiencefragment.aem-GridColumn.aem-GridColumn--default--12,
    .cmp-experiencefragment--button-faq,
    section.modular-content__wrapper-big.text-center,
    .button.button--big.button--primary.button--green { display:none !important; visibility:hidden !important; height:0 !important; overflow:hidden !important; }

    /* Call center */
    .call_center.call-center,
    .js-call-center-tool,
    .call-center-tool,
    .call-center-tool__wrapper,
    .call-center-tool__icon,
    .call-center-tool__text { display:none !important; visibility:hidden !important; height:0 !important; overflow:hidden !important; }

    /* Footer */
    .main-footer.aem-GridColumn.aem-GridColumn--default--12,
    .footer > footer,
    .footer,
    .right-reserved-light,
    .right-reserved,
    .general-privacy,
    .general-condition { display:none !important; visibility:hidden !important; height:0 !important; overflow:hidden !important; }
  `;

  const ensureHardHideStyle = () => {
    if (!document.getElementById('kiosk-hard-hide-style')) {
      const s = document.createElement('style');
      s.id = 'kiosk-hard-hide-style';
      s.textContent = HARD_HIDE_CSS;
      document.documentElement.appendChild(s);
    }
  };

  const removeEls = () => {
    // 1) Rimozione diretta
    SELECTORS.forEach(sel => {
      document.querySelectorAll(sel).forEach(el => el.remove());
    });

    // 2) Rimozione per testo specifico (FAQ)
    Array.from(document.querySelectorAll('.cmp-button, .cmp-button__text, a, button, span'))
      .filter(n => (n.textContent || '').trim().toLowerCase() === 'vedi tutte le faq')
      .forEach(n => (n.closest('.cmp-experiencefragment') || n.closest('.experiencefragment') || n.closest('section') || n.closest('.button') || n).remove());

    // 3) Rimozione per semantica footer
    document.querySelectorAll('footer').forEach(f => {
      const t = (f.innerText || '').toLowerCase();
      if (t.includes('tutti i diritti riservati') || t.includes('privacy') || t.includes('condizioni generali') || t.includes('carta dei servizi')) {
        f.remove();
      }
    });

    // 4) Rimozione per semantica call center (fallback)
    document.querySelectorAll('a[href^=""tel:""], a[href^=""tel://""]').forEach(a => {
      const cc = a.closest('.call-center-tool') || a.closest('.call_center') || a.closest('.cmp-container') || a.closest('section');
      if (cc) cc.remove();
    });

    // 5) Fallback CSS
    ensureHardHideStyle();
  };

  if (document.readyState === 'loading') {
    document.addEventListener('DOMContentLoaded', removeEls, { once: true });
  } else {
    removeEls();
  }

  const obs = new MutationObserver(removeEls);
  obs.observe(document.documentElement, { childList: true, subtree: true });
})();



";

                    // Registered before Source is set, so it applies to the first page and to
                    // every later navigation in this control.
                    await Web.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(script);
                // A null or malformed URL throws here and ends up in the catch below.
                Web.Source = new Uri(_url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Impossibile caricare la pagina di compatibilità.\n\nDettagli: " + ex.Message,
                    "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
                // Closes the window after the message, since there is no page to show.
                Close();
            }
        }

        void Close_Click(object? sender, RoutedEventArgs e) => Close();
    }
}
