/*
 * Stand-in for AdSystem_Standalone, the ad service's own native plugin, which can't be had here.
 * It is no ad service: it exports the functions that the C# binding (adsystem) imports and
 * does the plain work that lets the binding run.
 * - The ad server is a text file, the cloud, named by ADSYSTEM_CLOUD, one line each:
 *     device ID | testmode | offer ID TYPE TIMELEFT DATA | offernext TYPE TIMEUNTILSTART |
 *     offersexpired | points NAME COUNT TYPE | ad TEXTURETYPE TEXTUREPATH LINK TITLE DESCRIPTION
 *   Fields are split at single spaces (two spaces leave an empty field); the last takes the rest.
 * - What is sent (events, locale, language, errors, pause, quit, points taken) is appended, a line
 *   each, to the file named by ADSYSTEM_SENT; the language when a communicator with that parameter
 *   starts, and on each SetLanguage.
 * - Callbacks are queued and run by AdSystem_ExecuteCallbacks on the calling thread.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define COMMUNICATOR_APP_ID (258 << 8)
#define COMMUNICATOR_LANGUAGE (COMMUNICATOR_APP_ID + 2)

typedef struct entry { int key; int value; char *name; char *text; struct entry *next; } entry;

typedef struct object {
	void *listener;
	struct object *communicator;
	entry *values;                  /* Parameters' keys, Dictionary's pairs */
	int kind, started;
	int adCount;
	char **ads;
	struct object *next;
} object;

enum { PARAMETERS, DICTIONARY, COMMUNICATOR, EVENTS, OFFERS, POINTS, OFFERWALL };

enum { RESPONSE_RECEIVED, RESPONSE_FAILED, DEVICE_ID_LOADED, POINTS_RECEIVED, OFFER_UPDATE,
	OFFER_UPDATE_NEXT, OFFERS_EXPIRED, OFFERWALL_LOADED, OFFERWALL_FAILED };

typedef struct callback { int kind; object *owner; int a, b, c; char *name, *text; struct callback *next; } callback;

static void (*responseReceived)(void *), (*responseFailed)(void *), (*deviceIdLoaded)(void *);
static int (*pointsReceived)(void *, const char *, int, int);
static void (*offerUpdate)(void *, int, int, int, const char *), (*offerUpdateNext)(void *, int, int), (*offersExpired)(void *);
static void (*offerwallLoaded)(void *, int), (*offerwallFailed)(void *);
typedef void *(*ad_builder)(int, const char *, const char *, const char *, const char *);

static object *objects;
static callback *queue;
static int callbacksBudget;

static char *copy(const char *s) { return s ? strdup(s) : NULL; }

static object *create(int kind, void *listener, object *communicator)
{
	object *o = calloc(1, sizeof(object));
	o->kind = kind;
	o->listener = listener;
	o->communicator = communicator;
	o->next = objects;
	objects = o;
	return o;
}

/* Frees the object and drops its queued callbacks, whose listener handle goes with it; the objects
 * built on it are left with no communicator. */
static void release(object *o)
{
	if (!o) return;
	for (object **p = &objects; *p; p = &(*p)->next)
		if (*p == o) { *p = o->next; break; }
	for (object *p = objects; p; p = p->next)
		if (p->communicator == o) p->communicator = NULL;
	for (callback **p = &queue; *p;) {
		callback *c = *p;
		if (c->owner == o) { *p = c->next; free(c->name); free(c->text); free(c); }
		else p = &c->next;
	}
	while (o->values) { entry *e = o->values; o->values = e->next; free(e->name); free(e->text); free(e); }
	for (int i = 0; i < o->adCount; i++) free(o->ads[i]);
	free(o->ads);
	free(o);
}

static void push(int kind, object *owner, int a, int b, int c, const char *name, const char *text)
{
	callback *cb = calloc(1, sizeof(callback)), **p = &queue;
	*cb = (callback){ kind, owner, a, b, c, copy(name), copy(text), NULL };
	while (*p) p = &(*p)->next;
	*p = cb;
}

/* Keeps a value under a key: an int key for Parameters, a name for a Dictionary (kept in order). */
static void keep(object *o, int key, int value, const char *name, const char *text)
{
	if (!o) return;
	entry **p = &o->values;
	for (; *p; p = &(*p)->next)
		if (!name && (*p)->key == key) break;
	if (!*p) *p = calloc(1, sizeof(entry));
	(*p)->key = key;
	(*p)->value = value;
	free((*p)->name); (*p)->name = copy(name);
	free((*p)->text); (*p)->text = copy(text);
}

static void sent(const char *format, ...)
{
	const char *path = getenv("ADSYSTEM_SENT");
	FILE *f = path ? fopen(path, "a") : NULL;
	if (!f) return;
	va_list args;
	va_start(args, format);
	vfprintf(f, format, args);
	va_end(args);
	fputc('\n', f);
	fclose(f);
}

/* Splits off the next field at a single space; the last field takes the rest of the line. */
static char *field(char **rest, int last)
{
	char *start = *rest, *space = last ? NULL : strchr(start, ' ');
	if (space) { *space = 0; *rest = space + 1; }
	else *rest = start + strlen(start);
	return start;
}

/* Calls each(ctx, first word, rest) for every line of the cloud, if given; 0 when unreadable. */
static int cloud(void (*each)(void *, char *, char *), void *ctx)
{
	const char *path = getenv("ADSYSTEM_CLOUD");
	FILE *f = path ? fopen(path, "r") : NULL;
	char line[4096];
	if (!f) return 0;
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		char *rest = line, *word = field(&rest, 0);
		if (each) each(ctx, word, rest);
	}
	fclose(f);
	return 1;
}

typedef struct query { const char *word; char *found; } query;
static void find(void *ctx, char *word, char *rest)
{
	query *q = ctx;
	if (!q->found && strcmp(word, q->word) == 0) q->found = strdup(rest);
}

/* The rest of the cloud's first line that starts with word, or NULL. */
static char *look_up(const char *word)
{
	query q = { word, NULL };
	cloud(find, &q);
	return q.found;
}

static void queue_news(void *communicator, char *word, char *rest)
{
	for (object *o = objects; o; o = o->next) {
		if (o->communicator != communicator) continue;
		char *r = strdup(rest), *p = r;
		if (o->kind == OFFERS && strcmp(word, "offer") == 0) {
			int id = atoi(field(&p, 0)), type = atoi(field(&p, 0)), left = atoi(field(&p, 0));
			push(OFFER_UPDATE, o, id, type, left, NULL, field(&p, 1));
		} else if (o->kind == OFFERS && strcmp(word, "offernext") == 0) {
			int type = atoi(field(&p, 0));
			push(OFFER_UPDATE_NEXT, o, type, atoi(field(&p, 0)), 0, NULL, NULL);
		} else if (o->kind == OFFERS && strcmp(word, "offersexpired") == 0) {
			push(OFFERS_EXPIRED, o, 0, 0, 0, NULL, NULL);
		} else if (o->kind == POINTS && strcmp(word, "points") == 0) {
			char *name = field(&p, 0);
			int count = atoi(field(&p, 0));
			push(POINTS_RECEIVED, o, count, atoi(field(&p, 0)), 0, name, NULL);
		}
		free(r);
	}
}

static void load_ad(void *ctx, char *word, char *rest)
{
	object *wall = ctx;
	if (strcmp(word, "ad") != 0) return;
	wall->ads = realloc(wall->ads, sizeof(char *) * (wall->adCount + 1));
	wall->ads[wall->adCount++] = strdup(rest);
}

/* AdSystem */
void AdSystem_AdSystem(const char *teamId, int callbacksCount) { (void)teamId; callbacksBudget = callbacksCount; }

int AdSystem_ExecuteCallbacks(void)
{
	int ran = 0;
	while (queue && ran < callbacksBudget) {
		callback *c = queue;
		queue = c->next;
		void *l = c->owner->listener;
		switch (c->kind) {
		case RESPONSE_RECEIVED: if (responseReceived) responseReceived(l); break;
		case RESPONSE_FAILED: if (responseFailed) responseFailed(l); break;
		case DEVICE_ID_LOADED: if (deviceIdLoaded) deviceIdLoaded(l); break;
		case POINTS_RECEIVED:
			if (pointsReceived)
				sent("points %s %d %d %s", c->name, c->a, c->b, pointsReceived(l, c->name, c->a, c->b) ? "taken" : "refused");
			break;
		case OFFER_UPDATE: if (offerUpdate) offerUpdate(l, c->a, c->b, c->c, c->text); break;
		case OFFER_UPDATE_NEXT: if (offerUpdateNext) offerUpdateNext(l, c->a, c->b); break;
		case OFFERS_EXPIRED: if (offersExpired) offersExpired(l); break;
		case OFFERWALL_LOADED: if (offerwallLoaded) offerwallLoaded(l, c->a); break;
		case OFFERWALL_FAILED: if (offerwallFailed) offerwallFailed(l); break;
		}
		free(c->name); free(c->text); free(c);
		ran++;
	}
	return ran;
}

void AdSystem_OnApplicationPause(int pauseStatus) { sent("pause %d", pauseStatus); }
void AdSystem_OnApplicationQuit(void) { sent("quit"); }

/* Parameters and Dictionary */
void *Parameters_Parameters(void) { return create(PARAMETERS, NULL, NULL); }
void Parameters_Release(object *o) { release(o); }
void Parameters_SetInt(object *o, int key, int value) { keep(o, key, value, NULL, NULL); }
void Parameters_SetString(object *o, int key, const char *value) { keep(o, key, 0, NULL, value); }

void *Dictionary_Dictionary(void) { return create(DICTIONARY, NULL, NULL); }
void Dictionary_Release(object *o) { release(o); }
void Dictionary_Add_String(object *o, const char *key, const char *value) { keep(o, 0, 0, key, value); }
void Dictionary_Add_Integer(object *o, const char *key, int value)
{
	char text[16];
	snprintf(text, sizeof text, "%d", value);
	keep(o, 0, 0, key, text);
}

/* Communicator */
void Communicator_Callbacks(void (*c1)(void *), void (*c2)(void *), void (*c3)(void *))
{
	responseReceived = c1; responseFailed = c2; deviceIdLoaded = c3;
}

void *Communicator_Communicator(void *listener, object *parameters)
{
	object *o = create(COMMUNICATOR, listener, NULL);
	for (entry *e = parameters ? parameters->values : NULL; e; e = e->next)
		keep(o, e->key, e->value, NULL, e->text);
	return o;
}

void Communicator_Release(object *o) { release(o); }

void Communicator_Start(object *o)
{
	if (!o) return;
	int hasAppId = 0;
	const char *language = NULL;
	for (entry *e = o->values; e; e = e->next) {
		if (e->key == COMMUNICATOR_APP_ID) hasAppId = 1;
		if (e->key == COMMUNICATOR_LANGUAGE) language = e->text;
	}
	if (!hasAppId || !cloud(NULL, NULL)) {
		push(RESPONSE_FAILED, o, 0, 0, 0, NULL, NULL);
		return;
	}
	o->started = 1;
	if (language) sent("language %s", language);
	push(RESPONSE_RECEIVED, o, 0, 0, 0, NULL, NULL);
	push(DEVICE_ID_LOADED, o, 0, 0, 0, NULL, NULL);
	cloud(queue_news, o);
}

int Communicator_IsTestMode(object *o)
{
	char *line = o ? look_up("testmode") : NULL;
	int testMode = line != NULL;
	free(line);
	return testMode;
}

long long Communicator_GetTimeStamp(object *o) { return o ? (long long)time(NULL) : 0; }
long long Communicator_GetServerTime(object *o) { return o && o->started ? (long long)time(NULL) : -1; }
char *Communicator_GetDeviceID(object *o) { return o ? look_up("device") : NULL; }

void Communicator_SetLanguage(object *o, const char *language) { if (o) sent("language %s", language); }

void Communicator_ReportError(object *o, const char *error, int block)
{
	if (o) sent("error %d %s", block, error);
}

/* Events */
void *Events_Events(object *communicator, object *parameters) { (void)parameters; return create(EVENTS, NULL, communicator); }
void Events_Release(object *o) { release(o); }
void Events_SendEventString(object *o, const char *ev) { if (o) sent("event %s", ev); }
void Events_SendEventInteger(object *o, int ev, int count) { if (o) sent("event %d %d", ev, count); }
void Events_SetStoreLocale(object *o, const char *locale) { if (o) sent("locale %s", locale); }

void Events_SendEventDictionary(object *o, const char *ev, object *parameters)
{
	if (!o) return;
	size_t size = strlen(ev) + 1;
	for (entry *e = parameters ? parameters->values : NULL; e; e = e->next)
		size += strlen(e->name) + strlen(e->text ? e->text : "") + 2;
	char *line = malloc(size);
	strcpy(line, ev);
	for (entry *e = parameters ? parameters->values : NULL; e; e = e->next)
		sprintf(line + strlen(line), " %s=%s", e->name, e->text ? e->text : "");
	sent("event %s", line);
	free(line);
}

/* Offers and Points */
void Offers_Callbacks(void (*c1)(void *, int, int, int, const char *), void (*c2)(void *, int, int), void (*c3)(void *))
{
	offerUpdate = c1; offerUpdateNext = c2; offersExpired = c3;
}
void *Offers_Offers(object *communicator, void *listener) { return create(OFFERS, listener, communicator); }
void Offers_Release(object *o) { release(o); }

void Points_Callbacks(int (*c1)(void *, const char *, int, int)) { pointsReceived = c1; }
void *Points_Points(object *communicator, void *listener) { return create(POINTS, listener, communicator); }
void Points_Release(object *o) { release(o); }

/* DortarexOfferwall */
void DortarexOfferwall_Callbacks(void (*c1)(void *, int), void (*c2)(void *)) { offerwallLoaded = c1; offerwallFailed = c2; }

void *DortarexOfferwall_DortarexOfferwall(object *communicator, void *listener, object *parameters)
{
	(void)parameters;
	return create(OFFERWALL, listener, communicator);
}

void DortarexOfferwall_Release(object *o) { release(o); }

void DortarexOfferwall_RefreshAdsList(object *o)
{
	if (!o) return;
	for (int i = 0; i < o->adCount; i++) free(o->ads[i]);
	o->adCount = 0;
	if (o->communicator && o->communicator->started) cloud(load_ad, o);
	if (o->adCount > 0) push(OFFERWALL_LOADED, o, o->adCount, 0, 0, NULL, NULL);
	else push(OFFERWALL_FAILED, o, 0, 0, 0, NULL, NULL);
}

int DortarexOfferwall_GetAdCount(object *o) { return o ? o->adCount : 0; }

void *DortarexOfferwall_GetAdByIndex(object *o, int index, ad_builder builder)
{
	if (!o || index < 0 || index >= o->adCount) return NULL;
	char *r = strdup(o->ads[index]), *p = r;
	int type = atoi(field(&p, 0));
	char *path = field(&p, 0), *link = field(&p, 0), *title = field(&p, 0);
	void *ad = builder(type, path, link, title, field(&p, 1));
	free(r);
	return ad;
}
