/* Stand-in (plain) für die ELSTER-Bibliothek ERiC (ericapi.dll), die PeriodenAbschluss.Elster.ERiC_Modul über
 * DllImport ruft. Es gibt hier weder das echte ERiC noch seine Schemata, Zertifikate oder den ELSTER-Server.
 * - Rückgabepuffer: erzeugen, Inhalt, Länge, freigeben wie im echten ERiC.
 * - EricCreateTH setzt den TransferHeader aus den übergebenen Werten vor den DatenTeil (ohne Verschlüsselung).
 * - EricCheckXML prüft nur, dass die Elemente geschlossen und richtig verschachtelt sind; eine Schemaprüfung
 *   der Datenart leistet nur das echte ERiC.
 * - EricBearbeiteVorgang (das Übermitteln) gibt es hier nicht: es meldet immer einen Fehler.
 * Gebaut von stubs/Eric/Eric.csproj als libericapi.so (Mono sucht ericapi.dll unter diesem Namen). */
#include <stdlib.h>
#include <string.h>

typedef struct { char *text; size_t len; } Puffer;

#define ERIC_NICHT_VERFUEGBAR (-1)
#define ERIC_XML_FEHLER (-2)

static void anhaengen(Puffer *p, const char *s, size_t n)
{
    if (!p || !s) return;
    p->text = realloc(p->text, p->len + n + 1);
    memcpy(p->text + p->len, s, n);
    p->len += n;
    p->text[p->len] = 0;
}

static void text(Puffer *p, const char *s) { if (s) anhaengen(p, s, strlen(s)); }

/* Elementinhalt mit &, < und > maskiert */
static void maskiert(Puffer *p, const char *s)
{
    for (; s && *s; s++)
        if (*s == '&') text(p, "&amp;"); else if (*s == '<') text(p, "&lt;"); else if (*s == '>') text(p, "&gt;"); else anhaengen(p, s, 1);
}

static void element(Puffer *p, const char *name, const char *wert)
{
    text(p, "<"); text(p, name); text(p, ">"); maskiert(p, wert); text(p, "</"); text(p, name); text(p, ">");
}

Puffer *EricRueckgabepufferErzeugen(void) { return calloc(1, sizeof(Puffer)); }

const char *EricRueckgabepufferInhalt(Puffer *p) { return p && p->text ? p->text : ""; }

int EricRueckgabepufferLaenge(Puffer *p) { return p ? (int)p->len : 0; }

int EricRueckgabepufferFreigeben(Puffer *p)
{
    if (!p) return ERIC_NICHT_VERFUEGBAR;
    free(p->text);
    free(p);
    return 0;
}

int EricCreateTH(const char *xml, const char *verfahren, const char *datenart, const char *vorgang, const char *testmerker,
                 const char *herstellerId, const char *datenLieferant, const char *versionClient, const char *publicKey, Puffer *rueckgabe)
{
    if (!xml || !rueckgabe) return ERIC_XML_FEHLER;
    text(rueckgabe, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Elster xmlns=\"http://www.elster.de/2002/XMLSchema\">\n<TransferHeader version=\"11\">");
    element(rueckgabe, "Verfahren", verfahren);
    element(rueckgabe, "DatenArt", datenart);
    element(rueckgabe, "Vorgang", vorgang);
    if (testmerker && *testmerker) element(rueckgabe, "Testmerker", testmerker);
    element(rueckgabe, "HerstellerID", herstellerId);
    element(rueckgabe, "DatenLieferant", datenLieferant);
    text(rueckgabe, "<Datei><Verschluesselung>PKCS#7v1.5</Verschluesselung><Kompression>GZIP</Kompression>");
    element(rueckgabe, "TransportSchluessel", publicKey);
    text(rueckgabe, "</Datei>");
    element(rueckgabe, "VersionClient", versionClient);
    text(rueckgabe, "</TransferHeader>\n");
    text(rueckgabe, xml);
    text(rueckgabe, "\n</Elster>\n");
    return 0;
}

/* Nur die Verschachtelung der Elemente; Kommentare, <?...?> und <!...> werden übersprungen */
int EricCheckXML(const char *xml, const char *datenartVersion, Puffer *fehlertext)
{
    const char *offen[256];
    size_t laenge[256];
    int tiefe = 0, elemente = 0;
    (void)datenartVersion;
    for (const char *s = xml ? strchr(xml, '<') : NULL; s; s = strchr(s + 1, '<'))
    {
        const char *ende = strchr(s, '>');
        if (!ende) break;
        if (s[1] == '?' || s[1] == '!') { s = ende; continue; }
        int schliessend = s[1] == '/';
        const char *name = s + 1 + schliessend;
        size_t n = strcspn(name, " \t\r\n/>");
        if (schliessend)
        {
            if (tiefe == 0 || laenge[tiefe - 1] != n || strncmp(offen[tiefe - 1], name, n) != 0)
            {
                text(fehlertext, "Stand-in ERiC: Element nicht richtig geschlossen: ");
                anhaengen(fehlertext, s, (size_t)(ende - s + 1));
                return ERIC_XML_FEHLER;
            }
            tiefe--;
        }
        else if (ende[-1] != '/')
        {
            if (tiefe == 256) break;
            offen[tiefe] = name;
            laenge[tiefe++] = n;
        }
        elemente++;
        s = ende;
    }
    if (elemente == 0 || tiefe != 0)
    {
        text(fehlertext, "Stand-in ERiC: kein vollständiges XML-Dokument.");
        return ERIC_XML_FEHLER;
    }
    return 0;
}

/* Das Übermitteln an ELSTER gibt es hier nicht */
int EricBearbeiteVorgang(const char *datenpuffer, const char *datenartVersion, int flags, void *druckParameter, void *cryptoParameter,
                         int *transferHandle, Puffer *rueckgabe, Puffer *serverAntwort)
{
    (void)datenpuffer; (void)datenartVersion; (void)flags; (void)druckParameter; (void)cryptoParameter; (void)transferHandle; (void)serverAntwort;
    text(rueckgabe, "Stand-in ERiC: keine Übermittlung an ELSTER möglich.");
    return ERIC_NICHT_VERFUEGBAR;
}
