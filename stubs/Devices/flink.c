/* Stand-in, not part of the product: F-Link, the Windows program that drives the Bosnian (Republika
 * Srpska) fiscal printer for 027's FpFLINKbhrs. The driver talks to it through files in its F-Link
 * folder: it writes Request-NNNNNNNN.inp (lines "ID,TAG,______,_,__;DATA") and waits for
 * Response.txt, one line per request line ("ID,TAG,______,_,Ok;..." or "Er;"), with the error text in
 * FLink.err; F-Link then moves the request into Printed. The driver also checks that a process named
 * "flink" runs, so this is a native program of that name.
 * It keeps what a fiscal printer keeps: the receipts (S item lines "name;price;qty;1;1;tariff;-0;ptr;",
 * T payments "type;amount;;;;", an empty T closes the receipt and pays what is still due in cash),
 * the day's totals and VAT per tariff (17 % in tariff 1, 0 % in tariff 2; 3 and 4 not programmed),
 * the cash in the drawer (V F deposits), the X report (X) and the Z report (Z, clears the day), the
 * periodic report of the Z reports in a date range (V O), status (V J: fiscalized), tariffs (V S),
 * headers, display, drawer, diagnostic and the non-fiscal lines (O). What it prints goes to
 * Journal.txt in the folder.
 * Usage: flink DIR   (DIR is the till's F-Link folder; it runs until it is stopped)
 * Build: gcc -O2 -o stubs/Devices/bin/flink stubs/Devices/flink.c */
#define _GNU_SOURCE
#include <dirent.h>
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/inotify.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define TARIFFS 4
#define MAXLINES 512

static const char *dir;
static const int rate[TARIFFS] = { 1700, 0, -1, -1 }; /* hundredths of a percent; -1: not programmed */
static long day_total[TARIFFS], day_tax[TARIFFS], day_pay[4], cash, cash_in, cash_out;
static int receipts, znumber;
static struct { time_t date; long total[TARIFFS]; } zs[366];
static int zcount;

/* the open receipt */
static int open_items;
static long r_total[TARIFFS], r_sum, r_paid[4];
static char r_lines[64][128];

static FILE *journal;

static void print(const char *format, ...)
{
    va_list ap;
    va_start(ap, format);
    vfprintf(journal, format, ap);
    va_end(ap);
    fputc('\n', journal);
    fflush(journal);
}

static long cents(const char *text, int *ok)
{
    char *end;
    double v = strtod(text, &end);
    *ok = end != text;
    return lround(v * 100);
}

static long tax(long total, int tariff)
{
    return lround((double)total * rate[tariff] / (10000.0 + rate[tariff]));
}

static void print_totals(const char *title, const long *total)
{
    long sum = 0;
    print("%s", title);
    for (int t = 0; t < TARIFFS; t++)
        if (rate[t] >= 0)
        {
            print("T%d %d.%02d%% %ld.%02ld PDV %ld.%02ld", t + 1, rate[t] / 100, rate[t] % 100,
                  total[t] / 100, labs(total[t] % 100), tax(total[t], t) / 100, labs(tax(total[t], t) % 100));
            sum += total[t];
        }
    print("UKUPNO %ld.%02ld", sum / 100, labs(sum % 100));
}

static void cancel_receipt(void)
{
    open_items = 0;
    r_sum = 0;
    memset(r_total, 0, sizeof r_total);
    memset(r_paid, 0, sizeof r_paid);
}

/* One request line; writes the answer's status and data into reply, an error text into error. */
static int answer(const char *id, char *data, char *reply, char *error)
{
    int ok;
    if (!strcmp(id, "S"))
    {
        char *f[9] = { 0 };
        int n = 0;
        for (char *p = data; n < 9 && p; n++) { f[n] = p; p = strchr(p, ';'); if (p) *p++ = 0; }
        if (n < 6) { strcpy(error, "Neispravna stavka"); return 0; }
        long price = cents(f[1], &ok);
        if (!ok) { strcpy(error, "Neispravna cijena"); return 0; }
        double qty = strtod(f[2], NULL);
        int t = atoi(f[5]) - 1;
        if (t < 0 || t >= TARIFFS || rate[t] < 0) { sprintf(error, "Poreska stopa %s nije programirana", f[5]); return 0; }
        if (open_items >= 64) { strcpy(error, "Previse stavki"); return 0; }
        long amount = lround(price * qty);
        snprintf(r_lines[open_items++], 128, "%s %.3f x %ld.%02ld = %ld.%02ld T%d", f[0], qty, price / 100, labs(price % 100), amount / 100, labs(amount % 100), t + 1);
        r_total[t] += amount;
        r_sum += amount;
        strcpy(reply, "Ok;");
        return 1;
    }
    if (!strcmp(id, "T"))
    {
        if (*data)
        {
            int type = atoi(data);
            char *amount = strchr(data, ';');
            if (!open_items) { strcpy(error, "Racun nije otvoren"); return 0; }
            if (type < 0 || type > 3 || !amount) { strcpy(error, "Neispravno placanje"); return 0; }
            long paid = cents(amount + 1, &ok);
            if (!ok || paid <= 0) { strcpy(error, "Neispravan iznos placanja"); return 0; }
            r_paid[type] += paid;
            strcpy(reply, "Ok;");
            return 1;
        }
        /* total: what is still due is paid in cash, and the receipt is printed and closed */
        if (open_items)
        {
            long paid = r_paid[0] + r_paid[1] + r_paid[2] + r_paid[3];
            if (paid < r_sum) { r_paid[0] += r_sum - paid; paid = r_sum; }
            long change = paid - r_sum;
            if (change > r_paid[0]) { strcpy(error, "Kusur veci od gotovine"); return 0; }
            receipts++;
            print("FISKALNI RACUN %d", receipts);
            for (int i = 0; i < open_items; i++) print("%s", r_lines[i]);
            print("UKUPNO %ld.%02ld", r_sum / 100, labs(r_sum % 100));
            static const char *names[4] = { "GOTOVINA", "KARTICA", "CEK", "VIRMAN" };
            for (int p = 0; p < 4; p++)
                if (r_paid[p]) { print("%s %ld.%02ld", names[p], r_paid[p] / 100, r_paid[p] % 100); day_pay[p] += r_paid[p]; }
            print("KUSUR %ld.%02ld", change / 100, change % 100);
            day_pay[0] -= change;
            cash += r_paid[0] - change;
            for (int t = 0; t < TARIFFS; t++) { day_total[t] += r_total[t]; day_tax[t] += tax(r_total[t], t); }
            cancel_receipt();
        }
        strcpy(reply, "Ok;");
        return 1;
    }
    if (!strcmp(id, "X") || !strcmp(id, "Z"))
    {
        print_totals(*id == 'X' ? "X IZVJESTAJ" : "Z IZVJESTAJ", day_total);
        print("RACUNA %d GOTOVINA %ld.%02ld KARTICA %ld.%02ld", receipts, day_pay[0] / 100, labs(day_pay[0] % 100), day_pay[1] / 100, day_pay[1] % 100);
        if (*id == 'Z')
        {
            znumber++;
            if (zcount < 366) { zs[zcount].date = time(NULL); memcpy(zs[zcount].total, day_total, sizeof day_total); zcount++; }
            print("Z BROJ %d", znumber);
            memset(day_total, 0, sizeof day_total);
            memset(day_tax, 0, sizeof day_tax);
            memset(day_pay, 0, sizeof day_pay);
            receipts = 0;
            cash_in = cash_out = 0;
        }
        strcpy(reply, "Ok;");
        return 1;
    }
    if (!strcmp(id, "O"))
    {
        print("%s", data);
        strcpy(reply, "Ok;");
        return 1;
    }
    if (strcmp(id, "V")) { sprintf(error, "Nepoznata komanda %s", id); return 0; }
    switch (*data)
    {
    case 'F': /* deposit (negative: withdrawal); answers the cash in the drawer, in and out, in hundredths */
    {
        long amount = cents(data + 1, &ok);
        if (!ok) { strcpy(error, "Neispravan iznos"); return 0; }
        if (cash + amount < 0) { strcpy(error, "Nema dovoljno gotovine"); return 0; }
        cash += amount;
        if (amount >= 0) cash_in += amount; else cash_out -= amount;
        print("%s %ld.%02ld", amount >= 0 ? "POLOG" : "ISPLATA", labs(amount) / 100, labs(amount) % 100);
        sprintf(reply, "Ok;,%ld,%ld,%ld", cash, cash_in, cash_out);
        return 1;
    }
    case 'J': /* status: six bytes, bit 0x08 of byte 2 an open receipt, of byte 5 fiscalized */
        sprintf(reply, "Ok;00%c008", open_items ? '8' : '0');
        return 1;
    case 'S': /* tariffs: which are programmed, then the four rates */
    {
        char used[TARIFFS + 1];
        for (int t = 0; t < TARIFFS; t++) used[t] = rate[t] >= 0 ? '1' : '0';
        used[TARIFFS] = 0;
        sprintf(reply, "Ok;,%s", used);
        for (int t = 0; t < TARIFFS; t++)
            sprintf(reply + strlen(reply), ",%d.%02d", rate[t] < 0 ? 0 : rate[t] / 100, rate[t] < 0 ? 0 : rate[t] % 100);
        return 1;
    }
    case 'O': /* periodic report: the Z reports from ddMMyy to ddMMyy */
    {
        int d1, m1, y1, d2, m2, y2;
        if (sscanf(data + 1, "%2d%2d%2d,%2d%2d%2d", &d1, &m1, &y1, &d2, &m2, &y2) != 6) { strcpy(error, "Neispravan period"); return 0; }
        long from = (2000 + y1) * 10000L + m1 * 100 + d1, to = (2000 + y2) * 10000L + m2 * 100 + d2, total[TARIFFS] = { 0 };
        for (int i = 0; i < zcount; i++)
        {
            struct tm tm;
            localtime_r(&zs[i].date, &tm);
            long day = (1900 + tm.tm_year) * 10000L + (tm.tm_mon + 1) * 100 + tm.tm_mday;
            if (day >= from && day <= to) for (int t = 0; t < TARIFFS; t++) total[t] += zs[i].total[t];
        }
        print_totals("PERIODICNI IZVJESTAJ", total);
        strcpy(reply, "Ok;");
        return 1;
    }
    case 'G':
        print("DIJAGNOSTIKA F-LINK Z %d RACUNA %d", znumber, receipts);
        strcpy(reply, "Ok;");
        return 1;
    case '4': /* void of the lines of an interrupted receipt, its zero payment and its close */
    case '5':
    case '8':
        cancel_receipt();
        strcpy(reply, "Ok;");
        return 1;
    case '+': case '!': case 'd': case 'j': case 'o':
        strcpy(reply, "Ok;");
        return 1;
    }
    sprintf(error, "Nepoznata komanda V%c", *data);
    return 0;
}

static void write_file(const char *name, const char *text)
{
    char path[4096], tmp[4096];
    snprintf(path, sizeof path, "%s/%s", dir, name);
    snprintf(tmp, sizeof tmp, "%s/.%s.tmp", dir, name);
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    fputs(text, f);
    fclose(f);
    rename(tmp, path);
}

static void handle(const char *name)
{
    char path[4096], done[4096], line[4096];
    static char response[MAXLINES * 256], error[256];
    snprintf(path, sizeof path, "%s/%s", dir, name);
    FILE *f = fopen(path, "r");
    if (!f) return;
    response[0] = error[0] = 0;
    int failed = 0;
    while (fgets(line, sizeof line, f))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line) continue;
        char id[16] = "", tag[16] = "", reply[256] = "", err[256] = "";
        char *semi = strchr(line, ';');
        sscanf(line, "%15[^,],%15[^,]", id, tag);
        char *data = semi ? semi + 1 : line + strlen(line);
        /* a receipt whose line was refused is cancelled, and its later lines are refused too */
        if (failed && (!strcmp(id, "S") || !strcmp(id, "T"))) strcpy(err, "Racun je ponisten");
        else if (!answer(id, data, reply, err)) { if (!strcmp(id, "S") || !strcmp(id, "T")) { cancel_receipt(); failed = 1; } }
        if (*err)
        {
            if (!*error) strcpy(error, err);
            snprintf(reply, sizeof reply, "Er;%s", err);
        }
        sprintf(response + strlen(response), "%s,%s,______,_,%s\n", id, tag, reply);
    }
    fclose(f);
    snprintf(done, sizeof done, "%s/Printed/%s", dir, name);
    rename(path, done);
    if (*error) { strcat(error, "\n"); write_file("FLink.err", error); }
    write_file("Response.txt", response);
}

static int request(const char *name)
{
    size_t n = strlen(name);
    return n > 4 && !strcmp(name + n - 4, ".inp");
}

int main(int argc, char **argv)
{
    char path[4096];
    if (argc < 2) { fprintf(stderr, "usage: flink DIR\n"); return 2; }
    dir = argv[1];
    mkdir(dir, 0777);
    snprintf(path, sizeof path, "%s/Printed", dir);
    mkdir(path, 0777);
    snprintf(path, sizeof path, "%s/Journal.txt", dir);
    journal = fopen(path, "a");
    if (!journal) { perror(path); return 1; }
    int fd = inotify_init();
    if (fd < 0 || inotify_add_watch(fd, dir, IN_CLOSE_WRITE | IN_MOVED_TO) < 0) { perror("inotify"); return 1; }
    printf("F-Link stand-in on %s\n", dir);
    fflush(stdout);
    /* requests written before it started */
    struct dirent **list;
    int n = scandir(dir, &list, NULL, alphasort);
    for (int i = 0; i < n; i++) { if (request(list[i]->d_name)) handle(list[i]->d_name); free(list[i]); }
    if (n >= 0) free(list);
    char buffer[8192] __attribute__((aligned(__alignof__(struct inotify_event))));
    for (;;)
    {
        ssize_t len = read(fd, buffer, sizeof buffer);
        if (len <= 0) return 1;
        for (char *p = buffer; p < buffer + len;)
        {
            struct inotify_event *e = (struct inotify_event *)p;
            if (e->len && request(e->name)) handle(e->name);
            p += sizeof *e + e->len;
        }
    }
}
