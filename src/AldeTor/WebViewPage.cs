/*
 * Hosts a single WebView that shows either a web address passed to SetWebAddress or raw HTML
 * passed to SetHttpContent. Whichever setter runs last decides what is shown. The view becomes
 * Content when the page appears.
 */
using System;

using Xamarin.Forms;

using TelbeDex;

namespace AldeTor
{
    public class WebViewPage : ContentPage
    {
        protected WebView _webView;

        public WebViewPage()
        {
            _webView = new WebView
            {
                Source = "http://xamarin.com"
            };
        }

        public void SetWebAddress( string http )
        {
            _webView.Source = http;
        }

        public void SetHttpContent( string http_content )
        {
            // Wrapping the string in HtmlWebViewSource makes the WebView render it as markup
            // instead of loading it as an address.
            HtmlWebViewSource hwvs = new HtmlWebViewSource();
            hwvs.Html = http_content;

            _webView.Source = hwvs;
        }
        
        private void CreatePage()
        {
            Content = _webView;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePage();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            System.GC.Collect();
        }
    }
}
