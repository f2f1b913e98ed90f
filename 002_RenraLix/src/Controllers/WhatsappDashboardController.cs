/*
 * Serves a browser page for reading WhatsApp conversations stored as CRM records, plus two JSON
 * endpoints that the page calls. Each data request must pass two gates in order: a shared
 * dashboard password sent in the X-Dashboard-Password header, then AuthenticationHelper, which
 * supplies the two database objects the queries run against. The chats endpoint lists the newest
 * reservation-related conversations. The messages endpoint returns the action rows of one
 * conversation in time order. The page keeps the typed password in localStorage and sends it with
 * an Auth token on every fetch. It returns to the login form when a chats request answers 401.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Web API controller whose three actions all use attribute routes under api/whatsapp. The page
    /// builds its fetch URLs from the same paths, so a route change has to be made in both places.
    /// </summary>
    public class WhatsappDashboardController : ApiController
    {
        /// <summary>
        /// Read once, when the type is first initialized, so a changed WhatsappDashboardPassword
        /// setting is only seen after the application restarts. If the key is absent the value is
        /// null, and IsAuthorized then rejects every request.
        /// </summary>
        private static readonly string DashboardPassword = ConfigurationManager.AppSettings["WhatsappDashboardPassword"];

        /// <summary>
        /// Returns true only when three things hold: the request carries the password header, a
        /// password is configured, and the header's first value equals it exactly. The comparison
        /// is string ==, which is ordinal and case-sensitive. Further values of the same header are
        /// ignored.
        /// </summary>
        private bool IsAuthorized()
        {
            IEnumerable<string> values;
            // TryGetValues returns false when the header is missing, which falls through to the
            // final false.
            if (Request.Headers.TryGetValues("X-Dashboard-Password", out values))
            {
                var pw = values.FirstOrDefault();
                // The null-or-empty test on the setting comes first. This way a missing or empty
                // setting rejects everyone, instead of matching a header that was sent with no
                // value.
                return !string.IsNullOrEmpty(DashboardPassword) && pw == DashboardPassword;
            }
            return false;
        }

        /// <summary>
        /// Serves the page without checking the password or calling AuthenticationHelper, so anyone
        /// can load the markup. The conversation data stays behind the two JSON endpoints below,
        /// which do check.
        /// </summary>
        [HttpGet]
        [Route("api/whatsapp/ui")]
        public HttpResponseMessage GetDashboardUi()
        {
            // The markup is a constant string that is rebuilt on every request. It is sent as
            // UTF-8 so the Turkish characters in it arrive intact, which matches the page's own
            // meta charset.
            var html = GetHtmlContent();
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new StringContent(html, Encoding.UTF8, "text/html");
            return response;
        }

        [HttpGet]
        [Route("api/whatsapp/chats")]
        public IHttpActionResult GetChats()
        {
            // The password check runs before AuthenticationHelper, so a wrong password gives 401.
            // The page treats 401 as a sign to log out. Failures reported by AuthenticationHelper
            // come back as 400 instead, and the page does not treat 400 as a wrong password.
            if (!IsAuthorized())
            {
                return Content(HttpStatusCode.Unauthorized, "Geçersiz şifre!");
            }

            // The helper receives the controller itself. On success its result carries the
            // ErpSistem and Erp objects used below. On failure its ErrorMessage is returned with
            // status 400.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return Content(HttpStatusCode.BadRequest, authResult.ErrorMessage);
            }

            // Both objects are disposed when this block ends, so the query has to run inside it.
            // ToList below materializes the rows before Ok hands them back for serialization.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Keeps only conversations whose reference type text is RestaurantRezervasyon. It
                // sorts them newest first by last status time, falling back to the creation time
                // when that is null, and keeps the first 150. Example: a row with no
                // SonDurumZamani that was created yesterday sorts as yesterday, below a row whose
                // status changed today. The projected property names become the JSON keys the page
                // reads (Id, CariAdi, Tel, Durumu, SonDurumZamani, Tarih), so renaming one here
                // breaks the page's list.
                var query = erp.CrmMusteriGorusme
                               .Where(x => x.ReferansTuruYazi == "RestaurantRezervasyon")
                               .OrderByDescending(x => x.SonDurumZamani ?? x.Tarih)
                               .Select(x => new
                               {
                                   x.Id,
                                   x.Tarih,
                                   x.CariAdi,
                                   x.Tel,
                                   x.Konu,
                                   x.Durumu,
                                   x.SonDurumZamani
                               })
                               .Take(150)
                               .ToList();

                return Ok(query);
            }
        }

        [HttpGet]
        [Route("api/whatsapp/messages")]
        public IHttpActionResult GetMessages(int gorusmeId)
        {
            // Same gate order as GetChats: password first, then AuthenticationHelper.
            if (!IsAuthorized())
            {
                return Content(HttpStatusCode.Unauthorized, "Geçersiz şifre!");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return Content(HttpStatusCode.BadRequest, authResult.ErrorMessage);
            }

            // As in GetChats, ToList must run before these objects are disposed at the end of the
            // block.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                // Returns the whole history of one conversation with no row limit. An id that has
                // no actions gives an empty list, which the page shows as its no-messages text.
                // Ordering by Id after Tarih gives rows with equal timestamps the same order on
                // every load.
                var actions = erp.CrmGorusmeAksiyon
                                 .Where(x => x.CrmGorusmeId == gorusmeId)
                                 .OrderBy(x => x.Tarih)
                                 .ThenBy(x => x.Id)
                                 .Select(x => new
                                 {
                                     x.Id,
                                     x.Tarih,
                                     x.AksiyonTipi,
                                     x.Aciklama
                                 })
                                 .ToList();

                // The page shows rows whose AksiyonTipi is WhatsappGelen as incoming bubbles on
                // the left, and every other type as outgoing bubbles on the right. It prints
                // Aciklama as the message text and Tarih as hour and minute only.
                return Ok(actions);
            }
        }

        /// <summary>
        /// Page flow: on load, a password already saved in localStorage skips the login form.
        /// Logging in sends the typed password to the chats endpoint; any response other than 401
        /// stores the password and opens the dashboard. Every later fetch sends the stored
        /// password, together with the AuthToken entry from localStorage (or an empty string) as
        /// the Auth header. Logging out only clears the saved password and swaps the visible
        /// container.
        /// </summary>
        private string GetHtmlContent()
        {
            // This is a verbatim string, so each doubled double quote in the markup becomes one
            // double quote in the output. That is why the escapeHtml pattern reaches the browser
            // as [&<>"'] and the Enter-key handler compares against "Enter". HTML attributes use
            // single quotes so this rarely comes up. Any new double quote must be doubled, or the
            // C# literal ends early. Server text is passed through escapeHtml before it goes into
            // innerHTML. The search box matches the lowercased query against the lowercased name,
            // or against the phone as stored.
            return @"<!DOCTYPE html>
<html lang='tr'>
<head>
    <meta charset='UTF-8'>
    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
    <title>Quantum WhatsApp Dashboard</title>
    <link href='https://fonts.googleapis.com/css2?family=Outfit:wght@300;400;600;800&display=swap' rel='stylesheet'>
    <style>
        * {
            box-sizing: border-box;
            margin: 0;
            padding: 0;
            font-family: 'Outfit', sans-serif;
        }

        body {
            background: radial-gradient(circle at 50% 50%, #15102a 0%, #080611 100%);
            color: #f1ecff;
            height: 100vh;
            display: flex;
            justify-content: center;
            align-items: center;
            overflow: hidden;
        }

        #login-container {
            background: rgba(20, 15, 38, 0.45);
            backdrop-filter: blur(16px);
            -webkit-backdrop-filter: blur(16px);
            border: 1px solid rgba(255, 255, 255, 0.08);
            border-radius: 24px;
            padding: 40px;
            width: 90%;
            max-width: 420px;
            text-align: center;
            box-shadow: 0 20px 50px rgba(0, 0, 0, 0.4);
            animation: fadeIn 0.6s ease;
        }

        h2 {
            font-size: 26px;
            font-weight: 800;
            background: linear-gradient(135deg, #00f2fe 0%, #4facfe 100%);
            -webkit-background-clip: text;
            -webkit-text-fill-color: transparent;
            margin-bottom: 24px;
        }

        input {
            width: 100%;
            padding: 14px 20px;
            background: rgba(255, 255, 255, 0.05);
            border: 1px solid rgba(255, 255, 255, 0.1);
            border-radius: 12px;
            color: #fff;
            font-size: 16px;
            outline: none;
            margin-bottom: 20px;
            transition: all 0.3s ease;
        }

        input:focus {
            border-color: #00f2fe;
            background: rgba(255, 255, 255, 0.1);
            box-shadow: 0 0 15px rgba(0, 242, 254, 0.25);
        }

        button {
            width: 100%;
            padding: 14px;
            background: linear-gradient(135deg, #00f2fe 0%, #4facfe 100%);
            border: none;
            border-radius: 12px;
            color: #0c0822;
            font-size: 16px;
            font-weight: 600;
            cursor: pointer;
            transition: all 0.3s ease;
            box-shadow: 0 4px 15px rgba(0, 242, 254, 0.3);
        }

        button:hover {
            transform: translateY(-2px);
            box-shadow: 0 6px 20px rgba(0, 242, 254, 0.5);
        }

        #main-container {
            display: none;
            width: 100vw;
            height: 100vh;
            display: flex;
            animation: fadeIn 0.8s ease;
        }

        #sidebar {
            width: 320px;
            background: rgba(8, 6, 17, 0.6);
            backdrop-filter: blur(10px);
            border-right: 1px solid rgba(255, 255, 255, 0.05);
            display: flex;
            flex-direction: column;
            height: 100%;
        }

        .sidebar-header {
            padding: 20px;
            border-bottom: 1px solid rgba(255, 255, 255, 0.05);
        }

        .chat-list {
            flex: 1;
            overflow-y: auto;
            padding: 10px;
        }

        .chat-item {
            padding: 14px;
            border-radius: 14px;
            cursor: pointer;
            margin-bottom: 8px;
            transition: all 0.3s ease;
            background: rgba(255, 255, 255, 0.02);
            border: 1px solid transparent;
        }

        .chat-item:hover {
            background: rgba(255, 255, 255, 0.05);
            border-color: rgba(0, 242, 254, 0.15);
        }

        .chat-item.active {
            background: rgba(0, 242, 254, 0.1);
            border-color: #00f2fe;
        }

        .chat-item-name {
            font-weight: 600;
            font-size: 15px;
            margin-bottom: 4px;
            color: #fff;
        }

        .chat-item-phone {
            font-size: 12px;
            color: #928ca9;
            margin-bottom: 4px;
        }

        .chat-item-status {
            font-size: 11px;
            display: inline-block;
            padding: 2px 8px;
            border-radius: 10px;
            background: rgba(255, 255, 255, 0.1);
        }

        #chat-window {
            flex: 1;
            display: flex;
            flex-direction: column;
            background: rgba(10, 8, 22, 0.3);
            height: 100%;
        }

        .chat-header {
            padding: 20px;
            border-bottom: 1px solid rgba(255, 255, 255, 0.05);
            background: rgba(8, 6, 17, 0.3);
            display: flex;
            align-items: center;
            justify-content: space-between;
        }

        .chat-messages {
            flex: 1;
            overflow-y: auto;
            padding: 24px;
            display: flex;
            flex-direction: column;
            gap: 16px;
            background: radial-gradient(circle at top, rgba(20, 15, 38, 0.2) 0%, rgba(8, 6, 17, 0) 100%);
        }

        .message {
            max-width: 75%;
            padding: 14px 18px;
            border-radius: 20px;
            font-size: 15px;
            line-height: 1.5;
            position: relative;
            animation: slideUp 0.3s ease;
        }

        .message-incoming {
            background: rgba(255, 255, 255, 0.05);
            border: 1px solid rgba(255, 255, 255, 0.08);
            align-self: flex-start;
            border-bottom-left-radius: 4px;
        }

        .message-outgoing {
            background: linear-gradient(135deg, rgba(0, 242, 254, 0.15) 0%, rgba(79, 172, 254, 0.15) 100%);
            border: 1px solid rgba(0, 242, 254, 0.3);
            align-self: flex-end;
            border-bottom-right-radius: 4px;
        }

        .message-time {
            font-size: 10px;
            color: #726c89;
            margin-top: 6px;
            text-align: right;
        }

        .search-box {
            width: 100%;
            padding: 10px;
            margin-bottom: 12px;
            background: rgba(255, 255, 255, 0.03);
            border: 1px solid rgba(255, 255, 255, 0.05);
            border-radius: 10px;
            color: #fff;
            outline: none;
        }

        .logout-btn {
            background: transparent;
            border: 1px solid rgba(255, 0, 100, 0.4);
            color: #ff0064;
            padding: 8px 16px;
            border-radius: 10px;
            font-size: 13px;
            width: auto;
            box-shadow: none;
        }

        .logout-btn:hover {
            background: rgba(255, 0, 100, 0.1);
            box-shadow: 0 0 10px rgba(255, 0, 100, 0.2);
        }

        @keyframes fadeIn {
            from { opacity: 0; transform: scale(0.97); }
            to { opacity: 1; transform: scale(1); }
        }

        @keyframes slideUp {
            from { opacity: 0; transform: translateY(10px); }
            to { opacity: 1; transform: translateY(0); }
        }
    </style>
</head>
<body>

    <div id='login-container'>
        <h2>QUANTUM WHATSAPP</h2>
        <input type='password' id='password-input' placeholder='Yönetici Şifresi' onkeydown='if(event.key === ""Enter"") checkLogin()'>
        <button onclick='checkLogin()'>Giriş Yap</button>
    </div>

    <div id='main-container'>
        <div id='sidebar'>
            <div class='sidebar-header'>
                <h2>Görüşmeler</h2>
                <input type='text' class='search-box' id='search-input' placeholder='Numara veya ad ara...' oninput='filterChats()'>
                <button class='logout-btn' onclick='logout()'>Güvenli Çıkış</button>
            </div>
            <div class='chat-list' id='chat-list-el'></div>
        </div>
        <div id='chat-window'>
            <div class='chat-header'>
                <div>
                    <h3 id='current-chat-name'>Seçili Görüşme Yok</h3>
                    <p id='current-chat-phone' style='font-size: 13px; color: #928ca9;'></p>
                </div>
                <button onclick='refreshData()' style='width: auto; padding: 10px 20px; font-size: 13px;'>Yenile 🔄</button>
            </div>
            <div class='chat-messages' id='chat-messages-el'>
                <p style='text-align: center; color: #928ca9; margin-top: 100px;'>Görüşmeleri görmek için soldan bir sohbet seçin.</p>
            </div>
        </div>
    </div>

    <script>
        const API_BASE = window.location.origin;

        window.onload = function() {
            const savedPass = localStorage.getItem('whatsapp_dashboard_pass');
            if (savedPass) {
                showDashboard();
            } else {
                document.getElementById('login-container').style.display = 'block';
                document.getElementById('main-container').style.display = 'none';
            }
        }

        async function checkLogin() {
            const pass = document.getElementById('password-input').value;
            const token = localStorage.getItem('AuthToken') || '';

            try {
                const response = await fetch(API_BASE + '/api/whatsapp/chats', {
                    headers: {
                        'X-Dashboard-Password': pass,
                        'Auth': token
                    }
                });

                if (response.status === 401) {
                    alert('Hatalı şifre!');
                    return;
                }

                localStorage.setItem('whatsapp_dashboard_pass', pass);
                showDashboard();
            } catch (err) {
                console.error('Yükleme hatası:', err);
            }
        }

        function logout() {
            localStorage.removeItem('whatsapp_dashboard_pass');
            document.getElementById('login-container').style.display = 'block';
            document.getElementById('main-container').style.display = 'none';
        }

        let allChats = [];

        function escapeHtml(value) {
            return String(value).replace(/[&<>""']/g, c => ({ '&': '&amp;', '<': '&lt;', '>': '&gt;', '""': '&quot;', ""'"": '&#39;' })[c]);
        }

        function showDashboard() {
            document.getElementById('login-container').style.display = 'none';
            document.getElementById('main-container').style.display = 'flex';
            refreshData();
        }

        async function refreshData() {
            const pass = localStorage.getItem('whatsapp_dashboard_pass');
            const token = localStorage.getItem('AuthToken') || '';

            try {
                const response = await fetch(API_BASE + '/api/whatsapp/chats', {
                    headers: {
                        'X-Dashboard-Password': pass,
                        'Auth': token
                    }
                });

                if (response.status === 401) {
                    logout();
                    return;
                }

                allChats = await response.json();
                renderChats(allChats);
            } catch (err) {
                console.error('Yükleme hatası:', err);
            }
        }

        function renderChats(chats) {
            const container = document.getElementById('chat-list-el');
            container.innerHTML = '';

            chats.forEach(chat => {
                const time = new Date(chat.SonDurumZamani || chat.Tarih).toLocaleDateString('tr-TR', {
                    hour: '2-digit',
                    minute: '2-digit'
                });

                const div = document.createElement('div');
                div.className = 'chat-item';
                div.onclick = function() { selectChat(chat.Id, chat.CariAdi, chat.Tel, div); };
                div.innerHTML = '<div class=\'chat-item-name\'>' + escapeHtml(chat.CariAdi || 'WhatsApp Müşterisi') + '</div>' +
                                '<div class=\'chat-item-phone\'>+' + escapeHtml(chat.Tel) + '</div>' +
                                '<div style=\'display: flex; justify-content: space-between; align-items: center;\'><span class=\'chat-item-status\'>' + escapeHtml(chat.Durumu || 'Sohbet') + '</span><span style=\'font-size: 11px; color: #726c89;\'>' + time + '</span></div>';
                container.appendChild(div);
            });
        }

        async function selectChat(id, name, phone, el) {
            document.querySelectorAll('.chat-item').forEach(item => item.classList.remove('active'));
            el.classList.add('active');

            document.getElementById('current-chat-name').innerText = name || 'WhatsApp Müşterisi';
            document.getElementById('current-chat-phone').innerText = '+' + phone;

            const pass = localStorage.getItem('whatsapp_dashboard_pass');
            const token = localStorage.getItem('AuthToken') || '';

            try {
                const response = await fetch(API_BASE + '/api/whatsapp/messages?gorusmeId=' + id, {
                    headers: {
                        'X-Dashboard-Password': pass,
                        'Auth': token
                    }
                });

                const messages = await response.json();
                renderMessages(messages);
            } catch (err) {
                console.error('Mesaj yükleme hatası:', err);
            }
        }

        function renderMessages(messages) {
            const container = document.getElementById('chat-messages-el');
            container.innerHTML = '';

            if (messages.length === 0) {
                container.innerHTML = '<p style=\'text-align: center; color: #928ca9; margin-top: 50px;\'>Bu sohbette henüz mesaj bulunmuyor.</p>';
                return;
            }

            messages.forEach(msg => {
                const div = document.createElement('div');
                const isIncoming = msg.AksiyonTipi === 'WhatsappGelen';
                div.className = 'message ' + (isIncoming ? 'message-incoming' : 'message-outgoing');

                const time = new Date(msg.Tarih).toLocaleTimeString('tr-TR', {
                    hour: '2-digit',
                    minute: '2-digit'
                });

                div.innerHTML = '<div>' + escapeHtml(msg.Aciklama) + '</div><div class=\'message-time\'>' + time + '</div>';
                container.appendChild(div);
            });

            container.scrollTop = container.scrollHeight;
        }

        function filterChats() {
            const query = document.getElementById('search-input').value.toLowerCase();
            const filtered = allChats.filter(chat => 
                (chat.CariAdi || '').toLowerCase().includes(query) || 
                (chat.Tel || '').includes(query)
            );
            renderChats(filtered);
        }
    </script>
</body>
</html>";
        }
    }
}
