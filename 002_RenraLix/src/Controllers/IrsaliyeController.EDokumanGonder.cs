/*
 * Serves dispatch notes (e-irsaliye) for the authenticated company. Every action starts with
 * AuthenticateAndSetupDatabase, and every query is filtered by the company's SirketKodu.
 * GetEDokuman returns PDF bytes for a dispatch number in one of three ways: from a stored outgoing
 * or incoming row, by building UBL XML from the MalzemeFisleri slip and converting it, or by
 * downloading it through EfaturaSmart.GetEirsaliye and caching the result on the row.
 * EIrsaliyeGonder creates or updates the EIrsaliyeler row and saves it before
 * hizliEIrsaliyeGonderQuantum reads it through the same context. PostIrsaliyeyiSevkAmacliIsaretle
 * marks a slip as shipping-only and logs its old and new values, and the two AlimIade actions
 * forward to other actions.
 */
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using RenraLix.Models.Irsaliye;
using RenraLix.Helpers;
using RenraLix.Helpers.SmartDonusum;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
	{
		/// <summary>
		/// Returns the PDF for dispatch number No. It first looks up a source slip and a stored
		/// outgoing row. If either exists, a row already flagged as sent with a PDF is returned as
		/// is; otherwise the PDF is rebuilt from the slip or taken from the row or provider. The
		/// incoming table is consulted only when neither exists.
		/// </summary>
		public IHttpActionResult GetEDokuman(string No)
		{
			var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

			if (!authResult.IsSuccess)
				return AuthenticationHelper.ToAuthErrorResponse(authResult);

			using (var erpSistem = authResult.ErpSistem)

			{
				// With proxies and lazy loading off, navigation properties are not loaded on
				// access, so each related row is fetched by an explicit query. CommandTimeout is
				// in seconds, so 300 allows five minutes per command.
				erpSistem.Configuration.ProxyCreationEnabled = false;
				erpSistem.Configuration.LazyLoadingEnabled = false;
				erpSistem.Database.CommandTimeout = 300;
				var kul = authResult.User;
				if (kul == null)
				{
					return BadRequest("Api Loginden Token Key Alınız.Auth Token Bulunamadı!!");
				}

				// The company settings row from the system database is passed to every
				// EfaturaSmart call in this action.
				var sirketBilgileri = authResult.ErpSistem.Sirketler
					.Where(x => x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();


				using (var erp = authResult.Erp)
				{
					erp.Configuration.ProxyCreationEnabled = false;
					erp.Configuration.LazyLoadingEnabled = false;
					erp.Database.CommandTimeout = 300;
					// Three lookups by the same number: the source slip (types 16 or 18 only), the
					// outgoing row and the incoming row. FirstOrDefault means that with duplicate
					// numbers, whichever row the database returns first is used.
					var belge = erp.MalzemeFisleri.Where(b => b.No == No && b.SirketKodu == authResult.Company.SirketKodu && (b.Turu == 16|| b.Turu==18)).FirstOrDefault();
					var eirsaliye = erp.EIrsaliyeler.Where(b => b.IrsaliyeNo == No && b.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
					var gelenirsaliye = erp.EIrsaliyelerGelen.Where(b => b.IrsaliyeNo == No && b.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();

					if (eirsaliye != null || belge != null)
					{
						if (eirsaliye != null)
						{
							// Only a row flagged as sent that holds a PDF short-circuits. An
							// unsent row with a slip falls through and is regenerated, so edits to
							// the slip show up.
							if (eirsaliye.GibeGonderildi == true && eirsaliye.Pdf != null)
							{
								return Ok(eirsaliye.Pdf);
							}
						}
						if (belge != null)
						{
							// The recipient is the slip's CariId account, unless ResmiFarkli is
							// true and ResmiCariId is positive; then the official account supplies
							// name and tax number.
							var cari = erp.Cariler.Where(c => c.CariId == belge.CariId).FirstOrDefault();





							if (belge.ResmiFarkli == true && belge.ResmiCariId > 0)
							{
								cari = erp.Cariler.Where(c => c.CariId == belge.ResmiCariId).FirstOrDefault();
							}

							// A new GUID is used only when no row exists. An existing row keeps
							// its UUID, so regeneration keeps the same document identity.
							var UuId = Guid.NewGuid().ToString();

							bool yeniKayit = false;
							if (eirsaliye != null)
							{
								UuId = eirsaliye.UUID;
							}
							else
							{
								yeniKayit = true;
								eirsaliye = new EIrsaliyeler();
								eirsaliye.UUID = UuId;
							}

							if (belge.Turu == 20)
							{
								eirsaliye.AliciUnvani = authResult.Company.TicariUnvani;
							}
							else
							{
								eirsaliye.AliciUnvani = cari.Adi;
							}


                            // Scenario defaults to TEMELIRSALIYE when the slip's scenario text is
                            // null or empty.
                            var senaryo = "TEMELIRSALIYE";

							if (belge.EirsaliyeSenaryoText != null && belge.EirsaliyeSenaryoText != "")
							{
								senaryo = belge.EirsaliyeSenaryoText;
							}

							eirsaliye.IrsaliyeNo = belge.No;
							eirsaliye.SirketKodu = authResult.Company.SirketKodu;
							eirsaliye.UUID = UuId;
							eirsaliye.AliciUnvani = cari.Adi;
							eirsaliye.IssueDate = belge.Tarih;

							eirsaliye.UUID = UuId;
							eirsaliye.IrsaliyeNo = belge.No;
							// Tax number: SirketTuru 0 takes TckNo, any other value takes VergiNo.
							// Type 20 with no account falls back to the company's VNo. Example: an
							// account with SirketTuru 0 puts its TckNo into AliciVkno.
							var vno = "";
							if (belge.Turu == 20)
							{
								if (cari == null)
								{
									vno = authResult.Company.VNo;
								}
								else
								{
									if (cari.SirketTuru == 0)
									{
										vno = cari.TckNo;
									}
									else
									{
										vno = cari.VergiNo;
									}
								}
							}
							else
							{
								if (cari.SirketTuru == 0)
								{
									vno = cari.TckNo;
								}
								else
								{
									vno = cari.VergiNo;
								}
							}

							eirsaliye.AliciVkno = vno;
							eirsaliye.ProfileID = senaryo;
							eirsaliye.IssueDate = belge.Tarih;
							eirsaliye.TarihSaat = DateTime.Now;
							// Type 16 is always SEVK. Other types use EirsaliyeTipiText when it is
							// non-empty, else SEVK.
							var tipi = "SEVK";

							if (belge.Turu == 16)
							{
								tipi = "SEVK";
							}
							else
							{
								if (belge.EirsaliyeTipiText != null && belge.EirsaliyeTipiText != "")
								{
									tipi = belge.EirsaliyeTipiText;
								}
								else
								{
									tipi = "SEVK";
								}
							}


						

							eirsaliye.TypeCode = tipi;
                           

                            // A new row is added before the first SaveChanges so that it exists
                            // when CreateUblEirsaliyeQuantum works from erp and the UUID. An
                            // existing row is already tracked and is just updated.
                            if (yeniKayit == true)
							{
								erp.EIrsaliyeler.Add(eirsaliye);
							}

							erp.SaveChanges();

							try
							{
								var _izibiz = new EfaturaSmart();
								// Builds UBL XML for the slip Id. On hata the provider message is
								// returned, and the row stays saved without XML or PDF.
								var cevap = _izibiz.CreateUblEirsaliyeQuantum(sirketBilgileri, erp, eirsaliye.ProfileID, eirsaliye.IrsaliyeNo, eirsaliye.UUID, belge.Id, false);
								_izibiz = null;

								if (cevap.hata == true)
								{
									return BadRequest("E-İrsaliye oluşturulamadı.Hata:" + cevap.mesaj);
								}
								else
								{
									// The XML string is stored as UTF-8 bytes, decoded back and
									// converted by PdfSharpConvertFatura. The second SaveChanges
									// stores XmlUbl and Pdf, so the next request can hit the cache
									// only if the row is flagged as sent.
									var bytes = Encoding.UTF8.GetBytes(cevap.Data);
									eirsaliye.XmlUbl = bytes;
									var ublXml = System.Text.Encoding.UTF8.GetString(eirsaliye.XmlUbl);
									var irsaliyePdf = PdfSharpConvertFatura(ublXml, eirsaliye.UUID, false, 1,eirsaliye.IrsaliyeNo);
									eirsaliye.Pdf = irsaliyePdf;
									erp.SaveChanges();
									return Ok(eirsaliye.Pdf);
								}
							}
							catch (Exception ex)
							{
								// Any exception during generation is logged in full through
								// HataLoguEkle, and the client gets only a generic message.
								Erp.HataLoguEkle(authResult.User, erp, "İrsaliye Getirme Hatası", "İrsaliye Getirme Hatası:" + ex.ToString());
								return BadRequest("Mobil e - İrsaliye oluşturulurken bir hata oluştu.Lütfen hata log kayıtlarını kontrol edin.");

							}
						}
						else
						{
							// There is no slip but a stored outgoing row exists. Its cached PDF is
							// returned, or PDF and XML are downloaded by its UUID with direction
							// argument 2.
							if (eirsaliye.Pdf != null)
							{
								return Ok(eirsaliye.Pdf);
							}
							else
							{
								try
								{
									var _izibiz = new EfaturaSmart();
									var cevap = _izibiz.GetEirsaliye(sirketBilgileri, 2, eirsaliye.UUID, "PDF");
									var xmlcvp = _izibiz.GetEirsaliye(sirketBilgileri, 2, eirsaliye.UUID, "XML");


									// Success is judged on the PDF response. Both payloads are
									// then cached, so later requests return at the Pdf check
									// above.
									if (cevap.hata == false)
									{
										eirsaliye.Pdf = cevap.Data;
										eirsaliye.XmlUbl = xmlcvp.Data;
										erp.SaveChanges();
										return Ok(eirsaliye.Pdf);
									}
									else
									{
										return BadRequest("İrsaliye PDF Oluşturulamadı.Hata:" + cevap.mesaj);
									}

								}
								catch (Exception ex)
								{
									Erp.HataLoguEkle(authResult.User, erp, "İrsaliye Getirme Hatası", "İrsaliye Getirme Hatası:" + ex.ToString());
									return BadRequest("Mobil e - İrsaliye oluşturulurken bir hata oluştu.Lütfen log kayıtlarını kontrol edin.");
								}
							}
						}

					}
					else
					{
						// Incoming documents use the same cache-then-download pattern, with
						// direction argument 1.
						if (gelenirsaliye != null)
						{
							if (gelenirsaliye.Pdf != null)
							{
								return Ok(gelenirsaliye.Pdf);
							}
							else
							{
								try
								{
									var _izibiz = new EfaturaSmart();
									var cevap = _izibiz.GetEirsaliye(sirketBilgileri, 1, gelenirsaliye.UUID, "PDF");
									var xmlcvp = _izibiz.GetEirsaliye(sirketBilgileri, 1, gelenirsaliye.UUID, "XML");
									if (cevap.hata == false)
									{
										gelenirsaliye.Pdf = cevap.Data;
										gelenirsaliye.XmlUbl = xmlcvp.Data;
										erp.SaveChanges();
										return Ok(gelenirsaliye.Pdf);
									}
									else
									{
										return BadRequest("E-İrsaliye PDF Oluşturulamadı.Hata:" + cevap.mesaj);
									}

								}
								catch (Exception ex)
								{
									Erp.HataLoguEkle(authResult.User, erp, "İrsaliye Xml Oluşturma Hatası", "İrsaliye UblXml Oluşturma Hatası:" + ex.ToString());
									return BadRequest("Mobil e - İrsaliye oluşturulurken bir hata oluştu.Lütfen log kayıtlarını kontrol edin.");

								}
							}
						}
						else
						{
							// Reached only when no slip, outgoing row or incoming row matches the
							// number.
							return BadRequest("Belge bulunamadı. Lütfen geçerli bir belge seçiniz.");
						}
					}

				}

			}
		}

		/// <summary>
		/// Marks a slip as shipping-only. The checks run in order: authentication, positive id,
		/// slip exists for the company, the type 16 warehouse and photo checks, not already sent,
		/// then the optional plasiyer. Any failure returns BadRequest before anything is saved.
		/// </summary>
		public IHttpActionResult PostIrsaliyeyiSevkAmacliIsaretle([FromUri] int id, [FromUri] int? plasiyerId = null)
		{
			var kimlik = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
			if (!kimlik.IsSuccess)
			{
				return BadRequest(kimlik.ErrorMessage);
			}

			var irsaliyeId = id;
			if (irsaliyeId <= 0)
			{
				return BadRequest("IrsaliyeId zorunludur.");
			}

			using (var erp = kimlik.ErpSistem)
			using (var erpErp = kimlik.Erp)
			{

				var kul = kimlik.User;

				var irsaliye = erpErp.MalzemeFisleri
					.FirstOrDefault(x => x.Id == irsaliyeId && x.SirketKodu == kimlik.Company.SirketKodu);

				if (irsaliye == null)
				{
					return BadRequest("Irsaliye bulunamadi.");
				}

				// For type 16, non-admin users need a non-blank active warehouse code equal to the
				// code of the slip's AmbarId warehouse. A null AdminYetki counts as non-admin.
				if (irsaliye.Turu == 16)
				{
					// Aktif mağaza depo kontrolü
					var aktifAmbar = (kul.AktifAmbarKodu ?? "").Trim();
					if (!kul.AdminYetki.GetValueOrDefault())
					{
						var aktifDepoIleIliskiVar = !string.IsNullOrWhiteSpace(aktifAmbar) &&
						                            erpErp.MalzemeAmbarlari.Any(x => x.ID == irsaliye.AmbarId && x.SirketKodu == kimlik.Company.SirketKodu && x.AmbarKodu == aktifAmbar);
						if (!aktifDepoIleIliskiVar)
						{
							return BadRequest("Yalnız aktif mağaza deponuz adına açılan iadeyi sevk edebilirsiniz.");
						}
					}

					var hasSevkFoto = false;
					try
					{
						// A document with BelgeTuru 16 must be attached to the slip. If this query
						// throws, its message is returned instead of the exception propagating.
						hasSevkFoto = erpErp.MalzemeFisiDokuman.Any(x => x.FisId == irsaliye.Id && x.BelgeTuru == 16);
					}
					catch (Exception ex)
					{
						return BadRequest("İade fotoğrafı kontrolü başarısız: " + ex.Message);
					}

					if (!hasSevkFoto)
					{
						return BadRequest("Sevk etmeden önce iade fotoğrafı çekilmelidir.");
					}
				}

				// Slips whose GibeGonderildi is true are refused.
				if (irsaliye.GibeGonderildi == true)
				{
					return BadRequest("Bu irsaliye GIB'e gonderildigi icin sevk amacli olarak degistirilemez.");
				}

				// The old values are captured before any change so the log line can show old and
				// new side by side.
				var eskiTipi = irsaliye.EirsaliyeTipi;
				var eskiTipiText = irsaliye.EirsaliyeTipiText;
				var eskiPlasiyerId = irsaliye.PlasiyerId;
				var detayGuncellenenSayi = 0;

				// A null plasiyerId leaves the assignment unchanged. A given value must be
				// positive and match an active plasiyer of the company; the header and every
				// detail line with the same BelgeId, company and Turu then get it. Example: three
				// matching lines gives GuncellenenKalemSayisi:3.
				if (plasiyerId != null)
				{
					if (plasiyerId.Value <= 0)
					{
						return BadRequest("Gecerli bir PlasiyerId zorunludur.");
					}

					var plasiyerVar = erpErp.Plasiyer.Any(x => x.PlasiyerId == plasiyerId.Value && x.SirketKodu == kimlik.Company.SirketKodu && x.Aktif == true);

					if (!plasiyerVar)
					{
						return BadRequest("Plasiyer bulunamadi.");
					}

					irsaliye.PlasiyerId = plasiyerId.Value;
					var detaylar = erpErp.BelgeDetaylari.Where(x => x.BelgeId == irsaliye.Id
					                                             && x.SirketKodu == kimlik.Company.SirketKodu
					                                             && x.Turu == irsaliye.Turu).ToList();
					foreach (var detay in detaylar)
					{
						detay.PlasiyerId = plasiyerId.Value;
					}

					detayGuncellenenSayi = detaylar.Count;
				}

				// For every slip type, the type code becomes 0, the type text SEVK and the
				// not-invoiced flag true.
				irsaliye.EirsaliyeTipi = 0;
				irsaliye.EirsaliyeTipiText = "SEVK";
				irsaliye.FaturalanmayacakSevkAmacli = true;

				if (irsaliye.Turu == 16)
				{
					// "Sevk edildi" is appended once, using a case-insensitive search. Example:
					// "Hasarlı" becomes "Hasarlı | Sevk edildi"; an empty or blank text becomes
					// "Sevk edildi".
					var aciklamaText = (irsaliye.Aciklama ?? "").Trim();
					if (aciklamaText.IndexOf("Sevk edildi", StringComparison.OrdinalIgnoreCase) < 0)
					{
						irsaliye.Aciklama = string.IsNullOrWhiteSpace(aciklamaText)
							? "Sevk edildi"
							: aciklamaText + " | Sevk edildi";
					}

					irsaliye.SevkTarihi = DateTime.Now;
				}

				irsaliye.DuzeltmeZamani = DateTime.Now;
				irsaliye.DuzeltenKullaniciAdiSoyadi = kul.AdiSoyadi;
				irsaliye.DuzeltenKullaniciId = kul.ID;

				// Every stored e-irsaliye row with this number gets TypeCode SEVK, so stored rows
				// match the slip's new type.
				var eirsaliyeler = erpErp.EIrsaliyeler.Where(x => x.IrsaliyeNo == irsaliye.No && x.SirketKodu == kimlik.Company.SirketKodu).ToList();
				foreach (var e in eirsaliyeler)
				{
					e.TypeCode = "SEVK";
				}

				// One SaveChanges commits header, lines and e-irsaliye rows together. The log call
				// runs only if that succeeds.
				erpErp.SaveChanges();

				var log = "Irsaliye sevk amacli isaretlendi. No:" + irsaliye.No;
				// Null old or new values are written as empty text after their labels.
				var logTable = "Irsaliye sevk amacli isaretlendi. Id:" + irsaliye.Id + " No:" + irsaliye.No +
				               " EskiTipKodu:" + (eskiTipi.HasValue ? eskiTipi.ToString() : "") +
				               " EskiTipYazi:" + eskiTipiText +
				               " YeniTipKodu:0 YeniTipYazi:SEVK" +
				               " EskiPlasiyerId:" + (eskiPlasiyerId.HasValue ? eskiPlasiyerId.ToString() : "") +
				               " YeniPlasiyerId:" + (irsaliye.PlasiyerId.HasValue ? irsaliye.PlasiyerId.ToString() : "") +
				               " GuncellenenKalemSayisi:" + detayGuncellenenSayi.ToString();
				Erp.LogEkle(log, logTable, 3, 1, irsaliye.Id, false, true, false, kul, kimlik.Company.SirketKodu, erpErp);
			}

			return Ok();
		}

		/// <summary>
		/// Sends the dispatch for number No. Unlike GetEDokuman, the slip lookup has no type
		/// filter. The row used for sending is matched by number, scenario and company, and is
		/// created if none exists.
		/// </summary>
		public IHttpActionResult EIrsaliyeGonder(string No)
		{
			var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

			if (!authResult.IsSuccess)
				return AuthenticationHelper.ToAuthErrorResponse(authResult);

			using (var erpSistem = authResult.ErpSistem)
			{
				using (var erp = authResult.Erp)
				{
					var kul = authResult.User;

					var belge = erp.MalzemeFisleri.Where(b => b.No == No && b.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();

					if (belge == null)
					{
						return BadRequest("Belge bulunamadı. Lütfen geçerli bir belge id'si giriniz.");
					}

					// The first row with this number gets the name from carix, the slip's own
					// CariId account. If it is also the scenario row, EF returns the same tracked
					// entity, and the assignments below overwrite these.
					var eirsaliye = erp.EIrsaliyeler.Where(e => e.IrsaliyeNo == belge.No && e.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
					var cari = erp.Cariler.Where(c => c.CariId == belge.CariId).FirstOrDefault();

					if (belge.ResmiFarkli == true && belge.ResmiCariId > 0)
					{
						cari = erp.Cariler.Where(c => c.CariId == belge.ResmiCariId).FirstOrDefault();
					}

					var senaryo = "TEMELIRSALIYE";

					if (belge.EirsaliyeSenaryoText != null && belge.EirsaliyeSenaryoText != "")
					{
						senaryo = belge.EirsaliyeSenaryoText;
					}

					var UuId = Guid.NewGuid().ToString();

					var carix = erp.Cariler.Where(x => x.CariId == belge.CariId).FirstOrDefault();

					if (eirsaliye != null)
					{
						eirsaliye.IrsaliyeNo = belge.No;
						eirsaliye.SirketKodu = authResult.Company.SirketKodu;
						eirsaliye.AliciUnvani = carix.Adi;
						eirsaliye.IssueDate = belge.Tarih;
					}



					bool yeniKayit = false;
					// Because the row is keyed by scenario, a number that already has a row under
					// another ProfileID gets a new row with a new GUID.
					var irsaliyeSenaryo = erp.EIrsaliyeler.Where(f => f.IrsaliyeNo == belge.No && f.ProfileID == senaryo && f.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
					if (irsaliyeSenaryo != null)
					{
						UuId = irsaliyeSenaryo.UUID;
					}
					else
					{
						yeniKayit = true;
						irsaliyeSenaryo = new EIrsaliyeler
						{
							UUID = UuId
						};
					}

					if (belge.Turu == 20)
					{
						irsaliyeSenaryo.AliciUnvani = authResult.Company.TicariUnvani;
					}
					else
					{
						irsaliyeSenaryo.AliciUnvani = cari.Adi;
					}

					irsaliyeSenaryo.UUID = UuId;
					irsaliyeSenaryo.IrsaliyeNo = belge.No;

					var vno = "";
					if (belge.Turu == 20)
					{
						if (cari == null)
						{
							vno = authResult.Company.VNo;
						}
						else
						{
							if (cari.SirketTuru == 0)
							{
								vno = cari.TckNo;
							}
							else
							{
								vno = cari.VergiNo;
							}
						}
					}
					else
					{
						if (cari.SirketTuru == 0)
						{
							vno = cari.TckNo;
						}
						else
						{
							vno = cari.VergiNo;
						}
					}

					irsaliyeSenaryo.AliciVkno = vno;
					irsaliyeSenaryo.SirketKodu = authResult.Company.SirketKodu;
					irsaliyeSenaryo.ProfileID = senaryo;
					irsaliyeSenaryo.IssueDate = belge.Tarih;
					irsaliyeSenaryo.TarihSaat = DateTime.Now;

					var tipi = "SEVK";

					if (belge.Turu == 16)
					{
						tipi = "SEVK";
					}
					else
					{
						if (belge.EirsaliyeTipiText != null && belge.EirsaliyeTipiText != "")
						{
							tipi = belge.EirsaliyeTipiText;
						}
						else
						{
							tipi = "SEVK";
						}
					}

					irsaliyeSenaryo.TypeCode = tipi;

					if (yeniKayit == true)
					{
						erp.EIrsaliyeler.Add(irsaliyeSenaryo);
					}

					// Saved before the provider call, which receives erp together with the
					// scenario, number, UUID and slip Id.
					erp.SaveChanges();

					var _izibiz = new EfaturaSmart();
					// On hata the provider message is returned as BadRequest; on success the
					// response is an empty Ok.
					var cevap = _izibiz.hizliEIrsaliyeGonderQuantum(authResult.Company, irsaliyeSenaryo.ProfileID, irsaliyeSenaryo.IrsaliyeNo, irsaliyeSenaryo.UUID, false, belge.Id, erp);
					if (cevap.hata == true)
					{
						return BadRequest("E-İrsaliye gönderilemedi.Hata:" + cevap.mesaj);
					}
					else
					{
						_izibiz = null;
					}


					return Ok();
				}

			}
		}

		/// <summary>
		/// Forces type 16 and a non-hidden document, and fills a default description when it is
		/// blank. It changes the request in place before passing it to CreateOrUpdateIrsaliye.
		/// </summary>
		[HttpPost]
		public IHttpActionResult CreateOrUpdateAlimIadeIrsaliye([FromBody] CreateOrUpdateIrsaliyeRequest request)
		{
			if (request == null)
			{
				return BadRequest("İstek boş olamaz.");
			}

			request.Turu = 16;
			request.GizliBelge = false;
			if (string.IsNullOrWhiteSpace(request.Aciklama))
			{
				request.Aciklama = "Market fiziksel alım iadesi";
			}

			return CreateOrUpdateIrsaliye(request);
		}

		/// <summary>
		/// Forwards to PostIrsaliyeyiSevkAmacliIsaretle with the same id and plasiyerId, so it runs
		/// the same checks and updates.
		/// </summary>
		[HttpPost]
		public IHttpActionResult PostAlimIadeyiSevkAmacliIsaretle([FromUri] int id, [FromUri] int? plasiyerId = null)
		{
			return PostIrsaliyeyiSevkAmacliIsaretle(id, plasiyerId);
		}

	}
}
