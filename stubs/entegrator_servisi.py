#!/usr/bin/env python3
"""Stand-in for the e-invoice integrator, an outside SOAP service (document/literal, SOAP 1.1).
It answers the operations the ERP calls on its three services:
  /InvoiceService/InvoiceWS                  controlInvoiceXML, sendInvoice
  /EArchiveInvoiceService/EArchiveInvoiceWS  controlInvoiceXML, sendInvoice, QueryInvoice
  /QueryInvoiceService/QueryDocumentWS       QueryUsers, QueryOutboxDocument, QueryInboxDocument,
                                             QueryInboxDocumentsWithDocumentDate
  /DespatchService/DespatchWS                controlDespatchXML, sendDespatch
It keeps each sent document by UUID (XML, and a PDF made from it with wkhtmltopdf), delivers an
e-invoice to the inbox of the receiving taxpayer when that taxpayer is registered with it, and keeps
the register of e-invoice users that QueryUsers answers from. The caller is the HTTP header Username.
Taxpayers are registered with POST /kayit {"kullanici", "vkn", "unvan", "etiket"}; GET /kayit lists them.
Usage: python3 stubs/entegrator_servisi.py [port]   (default 5002)"""
import base64, html, json, subprocess, sys, tempfile, threading, os
import xml.etree.ElementTree as ET
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NAMESPACES = {'/InvoiceService/InvoiceWS': 'http://invoiceservice.entegrator.com/',
              '/EArchiveInvoiceService/EArchiveInvoiceWS': 'http://earchiveinvoiceservice.entegrator.com/',
              '/QueryInvoiceService/QueryDocumentWS': 'http://queryinvoiceservice.entegrator.com/',
              '/DespatchService/DespatchWS': 'http://despatchservice.entegrator.com/'}
CBC = '{urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2}'
CAC = '{urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2}'

lock = threading.Lock()
taxpayers = {}   # kullanici -> {vkn, unvan, etiket, zaman}
documents = {}   # uuid -> document
record_id = [0]


def local(tag):
    return tag.rsplit('}', 1)[-1]


def child(element, name):
    for c in element:
        if local(c.tag) == name:
            return c.text or ''
    return ''


def children(element, name):
    return [c for c in element if local(c.tag) == name]


def parse_invoice(xml):
    """The fields of a UBL invoice or despatch advice that the lists show."""
    root = ET.fromstring(xml.encode('utf-8'))
    despatch = local(root.tag) == 'DespatchAdvice'
    supplier, customer = ('DespatchSupplierParty', 'DeliveryCustomerParty') if despatch else ('AccountingSupplierParty', 'AccountingCustomerParty')
    def text(path):
        e = root.find(path)
        return e.text if e is not None and e.text else ''
    lines = [(text_of(l, CAC + 'Item/' + CBC + 'Name'), text_of(l, CBC + 'InvoicedQuantity') or text_of(l, CBC + 'DeliveredQuantity'),
              text_of(l, CBC + 'LineExtensionAmount')) for l in root.findall(CAC + ('DespatchLine' if despatch else 'InvoiceLine'))]
    return {'id': text(CBC + 'ID'), 'uuid': text(CBC + 'UUID'), 'profile': text(CBC + 'ProfileID'),
            'type': text(CBC + 'DespatchAdviceTypeCode' if despatch else CBC + 'InvoiceTypeCode'), 'date': text(CBC + 'IssueDate'), 'currency': text(CBC + 'DocumentCurrencyCode'),
            'source_id': text(CAC + supplier + '/' + CAC + 'Party/' + CAC + 'PartyIdentification/' + CBC + 'ID'),
            'source_title': text(CAC + supplier + '/' + CAC + 'Party/' + CAC + 'PartyName/' + CBC + 'Name'),
            'destination_title': text(CAC + customer + '/' + CAC + 'Party/' + CAC + 'PartyName/' + CBC + 'Name'),
            'tax_exclusive': text(CAC + 'LegalMonetaryTotal/' + CBC + 'TaxExclusiveAmount'),
            'tax_inclusive': text(CAC + 'LegalMonetaryTotal/' + CBC + 'TaxInclusiveAmount'),
            'payable': text(CAC + 'LegalMonetaryTotal/' + CBC + 'PayableAmount'),
            'notes': [n.text for n in root.findall(CBC + 'Note') if n.text], 'lines': lines}


def text_of(element, path):
    e = element.find(path)
    return e.text if e is not None and e.text else ''


def pdf_of(doc):
    """A PDF view of a kept document, written by wkhtmltopdf."""
    f = doc['fields']
    rows = ''.join('<tr><td>%s</td><td>%s</td><td>%s</td></tr>' % tuple(html.escape(v) for v in line) for line in f['lines'])
    page = ('<html><head><meta charset="utf-8"></head><body><h2>%s %s</h2><p>ETTN: %s<br>Tarih: %s<br>Gönderen: %s (%s)<br>'
            'Alıcı: %s</p><table border="1">%s</table><p>Ödenecek: %s %s</p></body></html>') % (
        html.escape(f['profile']), html.escape(f['id']), html.escape(f['uuid']), html.escape(f['date']),
        html.escape(f['source_title']), html.escape(f['source_id']), html.escape(f['destination_title']), rows,
        html.escape(f['payable']), html.escape(f['currency']))
    with tempfile.TemporaryDirectory() as folder:
        source, target = os.path.join(folder, 'belge.html'), os.path.join(folder, 'belge.pdf')
        with open(source, 'w', encoding='utf-8') as out:
            out.write(page)
        subprocess.run(['wkhtmltopdf', '-q', '--encoding', 'utf-8', source, target],
                       env=dict(os.environ, QT_QPA_PLATFORM='offscreen'), capture_output=True, timeout=120)
        with open(target, 'rb') as result:
            return result.read()


def x(name, value):
    return '<%s>%s</%s>' % (name, html.escape(str(value)), name)


def ent_response(uuid, doc_id, code, explanation, cause=''):
    return x('documentUUID', uuid) + x('documentID', doc_id) + x('code', code) + x('explanation', explanation) + x('cause', cause)


def response_document(doc, with_xml):
    f = doc['fields']
    body = (x('document_uuid', f['uuid']) + x('document_id', f['id']) + x('document_profile', f['profile']) +
            x('document_type_code', f['type']) + x('document_issue_date', f['date']) + x('source_urn', doc['sourceUrn']) +
            x('source_id', f['source_id']) + x('source_title', f['source_title']) + x('destination_title', f['destination_title']) +
            x('currency_code', f['currency']) + x('invoice_total', f['payable']) + x('taxExlusiveAmount', f['tax_exclusive']) +
            x('taxInclusiveAmount', f['tax_inclusive']) + ''.join(x('notes', n) for n in f['notes']) +
            x('envelope_uuid', doc['envelope']) + x('system_creation_time', doc['time']))
    if with_xml == 'XML':
        body += x('document_content', base64.b64encode(doc['xml'].encode('utf-8')).decode())
    elif with_xml == 'PDF':
        body += x('document_content', base64.b64encode(pdf_of(doc)).decode())
    return '<documents>' + body + '</documents>'


def query_response(found, with_xml):
    if not found:
        return x('queryState', 1) + x('stateExplanation', 'Belge bulunamadı.') + x('documentsCount', 0) + x('maxRecordIdinList', 0)
    return (x('queryState', 0) + x('stateExplanation', 'Başarılı') + x('documentsCount', len(found)) +
            x('maxRecordIdinList', max(d['record'] for d in found)) + ''.join(response_document(d, with_xml) for d in found))


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, content_type='text/xml'):
        data = body.encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', content_type + '; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path == '/kayit':
            with lock:
                self.reply(200, json.dumps(taxpayers, ensure_ascii=False), 'application/json')
        else:
            self.reply(404, 'Bulunamadı', 'text/plain')

    def do_POST(self):
        length = int(self.headers.get('Content-Length') or 0)
        payload = self.rfile.read(length).decode('utf-8')
        if self.path == '/kayit':
            entry = json.loads(payload)
            with lock:
                entry['zaman'] = datetime.now().strftime('%Y-%m-%dT%H:%M:%S')
                taxpayers[entry['kullanici']] = entry
            return self.reply(200, json.dumps({'kaydedildi': True}), 'application/json')
        ns = NAMESPACES.get(self.path)
        if ns is None:
            return self.reply(404, 'Bulunamadı', 'text/plain')
        body = next(e for e in ET.fromstring(payload).iter() if local(e.tag) == 'Body')
        request = list(body)[0]
        operation = local(request.tag)
        user = self.headers.get('Username') or ''
        with lock:
            result = self.answer(operation, request, user, self.path)
        envelope = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
                    '<soap:Body><ns:%sResponse xmlns:ns="%s">%s</ns:%sResponse></soap:Body></soap:Envelope>') % (operation, ns, result, operation)
        self.reply(200, envelope)

    def answer(self, operation, request, user, path):
        archive = path.startswith('/EArchive')
        if operation in ('controlInvoiceXML', 'controlDespatchXML'):
            try:
                fields = parse_invoice(child(request, 'invoiceXML') or child(request, 'despatchXML'))
                if not fields['uuid'] or not fields['id']:
                    return '<return>' + ent_response('', '', '2001', 'Belgede ID veya UUID yok.') + '</return>'
                return '<return>' + ent_response(fields['uuid'], fields['id'], '000', 'Belge geçerli.') + '</return>'
            except ET.ParseError as error:
                return '<return>' + ent_response('', '', '2000', 'Belge XML değil.', str(error)) + '</return>'
        if operation in ('sendInvoice', 'sendDespatch'):
            answers = []
            for item in children(request, 'inputDocumentList'):
                uuid, doc_id, xml = child(item, 'documentUUID'), child(item, 'documentId'), child(item, 'xmlContent')
                try:
                    fields = parse_invoice(xml)
                except ET.ParseError as error:
                    answers.append(ent_response(uuid, doc_id, '2000', 'Belge XML değil.', str(error)))
                    continue
                if uuid in documents:
                    answers.append(ent_response(uuid, doc_id, '2002', 'Bu UUID ile belge daha önce gönderilmiş.'))
                    continue
                record_id[0] += 1
                destination = child(item, 'destinationUrn')
                receiver = next((k for k, t in taxpayers.items() if t.get('etiket') == destination), None) if not archive else None
                documents[uuid] = {'xml': xml, 'fields': fields, 'sender': user, 'archive': archive, 'record': record_id[0],
                                   'destinationUrn': destination, 'sourceUrn': child(item, 'sourceUrn'), 'receiver': receiver,
                                   'envelope': 'zarf-%d' % record_id[0], 'time': datetime.now().strftime('%Y-%m-%dT%H:%M:%S')}
                answers.append(ent_response(uuid, doc_id, '000', 'Belge alındı.'))
            return ''.join('<return>' + a + '</return>' for a in answers)
        if operation == 'QueryUsers':
            vkn = child(request, 'vkn_tckn')
            users = [t for t in taxpayers.values() if t.get('vkn') == vkn]
            return ('<return>' + x('queryState', 0) + x('stateExplanation', 'Başarılı') + x('userCount', len(users)) +
                    ''.join('<users>' + x('vkn_tckn', t['vkn']) + x('unvan_ad', t.get('unvan', '')) + x('etiket', t['etiket']) +
                            x('tip', 'PK') + x('ilkKayitZamani', t['zaman']) + x('etiketKayitZamani', t['zaman']) + '</users>'
                            for t in users) + '</return>')
        if operation in ('QueryOutboxDocument', 'QueryInboxDocument', 'QueryInvoice'):
            doc = documents.get(child(request, 'parameter'))
            if operation == 'QueryInboxDocument':
                ok = doc is not None and doc['receiver'] == user
            else:
                ok = doc is not None and doc['sender'] == user and doc['archive'] == (operation == 'QueryInvoice')
            return '<return>' + query_response([doc] if ok else [], child(request, 'withXML')) + '</return>'
        if operation == 'QueryInboxDocumentsWithDocumentDate':
            start, end = child(request, 'startDate'), child(request, 'endDate')
            found = [d for d in documents.values() if d['receiver'] == user and start <= d['fields']['date'] <= end]
            return '<return>' + (query_response(found, child(request, 'withXML')) if found else
                                 x('queryState', 0) + x('stateExplanation', 'Yeni belge yok.') + x('documentsCount', 0) + x('maxRecordIdinList', 0)) + '</return>'
        return '<return>' + ent_response('', '', '9999', 'Bilinmeyen işlem: ' + operation) + '</return>'

    def log_message(self, *args):
        pass


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 5002
    ThreadingHTTPServer(('127.0.0.1', port), Handler).serve_forever()
