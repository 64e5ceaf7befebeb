/*
 * Stand-in for the Windows print spooler (winspool.drv), for Linux only.
 * Built by stubs/okolje.sh as libwinspool.Drv.so, the name Mono looks for when
 * Bll/RawPrinterHelper imports "winspool.Drv". It holds just the entry points
 * RawPrinterHelper calls and hands each document's bytes to CUPS as one raw job
 * on the queue of the printer's name (lp -d NAME -o raw).
 */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/wait.h>

typedef struct { char *pDocName; char *pOutputFile; char *pDataType; } DOCINFOA;
typedef struct { char *ime; int cev; pid_t lp; } Tiskalnik;

int OpenPrinterA(const char *ime, Tiskalnik **tiskalnik, void *privzeto)
{
    (void)privzeto;
    if (ime == NULL || *ime == '\0')
        return 0;
    *tiskalnik = calloc(1, sizeof(Tiskalnik));
    (*tiskalnik)->ime = strdup(ime);
    (*tiskalnik)->cev = -1;
    return 1;
}

int StartDocPrinterA(Tiskalnik *t, int raven, DOCINFOA *dokument)
{
    int cev[2];
    (void)raven;
    if (pipe(cev) != 0)
        return 0;
    t->lp = fork();
    if (t->lp == 0) {
        dup2(cev[0], 0);
        close(cev[0]);
        close(cev[1]);
        execlp("lp", "lp", "-s", "-d", t->ime, "-o", "raw", "-t",
               dokument && dokument->pDocName ? dokument->pDocName : "dokument", (char *)NULL);
        _exit(127);
    }
    close(cev[0]);
    if (t->lp < 0) {
        close(cev[1]);
        return 0;
    }
    t->cev = cev[1];
    return 1;
}

int StartPagePrinter(Tiskalnik *t) { return t->cev >= 0; }
int EndPagePrinter(Tiskalnik *t) { return t->cev >= 0; }

int WritePrinter(Tiskalnik *t, const char *podatki, int dolzina, int *zapisano)
{
    int skupaj = 0;
    while (skupaj < dolzina) {
        ssize_t n = write(t->cev, podatki + skupaj, dolzina - skupaj);
        if (n <= 0)
            break;
        skupaj += n;
    }
    *zapisano = skupaj;
    return skupaj == dolzina;
}

int EndDocPrinter(Tiskalnik *t)
{
    int status = 1;
    if (t->cev < 0)
        return 0;
    close(t->cev);
    t->cev = -1;
    waitpid(t->lp, &status, 0);
    return WIFEXITED(status) && WEXITSTATUS(status) == 0;
}

int ClosePrinter(Tiskalnik *t)
{
    if (t->cev >= 0)
        EndDocPrinter(t);
    free(t->ime);
    free(t);
    return 1;
}
